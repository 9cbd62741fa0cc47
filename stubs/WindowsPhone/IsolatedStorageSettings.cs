// Stand-in of the phone's IsolatedStorageSettings: the app's settings, read once a run from a file of this
// machine's isolated storage (or of the folder that PHONE_ISOLATED_STORAGE names) and written back by Save.
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "ApplicationSettings.txt";

        private static IsolatedStorageSettings s_settings;

        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        private readonly Application m_owner = Application.Current;
        private readonly string m_folder = Environment.GetEnvironmentVariable("PHONE_ISOLATED_STORAGE");

        private IsolatedStorageSettings()
        {
            using (StreamReader reader = new StreamReader(Open(FileMode.OpenOrCreate)))
            {
                string line;
                while (null != (line = reader.ReadLine()))
                {
                    string[] fields = line.Split('\t');
                    m_values[fields[0]] = System.Convert.ChangeType(fields[2], Type.GetType(fields[1]), CultureInfo.InvariantCulture);
                }
            }
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (null == s_settings || s_settings.m_owner != Application.Current || s_settings.m_folder != Environment.GetEnvironmentVariable("PHONE_ISOLATED_STORAGE"))
                {
                    s_settings = new IsolatedStorageSettings();
                }
                return s_settings;
            }
        }

        /// <summary>
        /// Set only in this stub; the phone's settings indexer reads as well.
        /// </summary>
        public object this[string key]
        {
            set { m_values[key] = value; }
        }

        public bool Contains(string key)
        {
            return m_values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            m_values.Add(key, value);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            bool found = m_values.TryGetValue(key, out stored) && stored is T;
            value = found ? (T)stored : default(T);
            return found;
        }

        /// <summary>
        /// Values go out as a type name and invariant text and come back through
        /// Convert.ChangeType, so only convertible types such as strings, numbers and booleans
        /// survive; the phone's settings keep any serializable type.
        /// </summary>
        public void Save()
        {
            using (StreamWriter writer = new StreamWriter(Open(FileMode.Create)))
            {
                foreach (KeyValuePair<string, object> entry in m_values)
                {
                    writer.WriteLine(entry.Key + "\t" + entry.Value.GetType().FullName + "\t" + System.Convert.ToString(entry.Value, CultureInfo.InvariantCulture));
                }
            }
        }

        private Stream Open(FileMode mode)
        {
            if (null == m_folder)
            {
                return IsolatedStorageFile.GetUserStoreForAssembly().OpenFile(FileName, mode);
            }
            return new FileStream(Path.Combine(m_folder, FileName), mode);
        }
    }
}
