// Stand-in of the vendor registry HTC.Shell.Registry. DWORD values are read from the text file that
// HTC_REGISTRY_FILE names, a value a line: "HKEY_LOCAL_MACHINE\Software\HTC\ElteDor DefaultLEDLevel 2".
// Whether this is the vendor's device is the setting HTC_DEVICE ("no" says it is not; yes by default).
using System;
using System.IO;

namespace HTC.Shell.Registry
{
    public class HTCRegistry
    {
        public enum ACTION_TYPE
        {
            LAUNCH
        }

        public enum E_HKEY
        {
            E_HKEY_LOCAL_MACHINE
        }

        private uint m_refCount;

        public HTCRegistry(string appName)
        {
        }

        public bool IsHTCDevice(ACTION_TYPE action)
        {
            return "no" != Environment.GetEnvironmentVariable("HTC_DEVICE");
        }

        public uint Init()
        {
            return ++m_refCount;
        }

        public uint Deinit()
        {
            if (0 < m_refCount)
            {
                --m_refCount;
            }
            return m_refCount;
        }

        public bool RegistryGetDWORD(E_HKEY hKey, string path, string name, out uint value)
        {
            value = 0;
            string file = Environment.GetEnvironmentVariable("HTC_REGISTRY_FILE");
            if (null == file || !File.Exists(file))
            {
                return false;
            }

            string key = hKey.ToString().Substring(2) + "\\" + path;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] fields = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (3 == fields.Length && string.Equals(fields[0], key, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(fields[1], name, StringComparison.OrdinalIgnoreCase))
                {
                    return uint.TryParse(fields[2], out value);
                }
            }
            return false;
        }
    }
}
