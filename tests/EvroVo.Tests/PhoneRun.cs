using System;
using System.IO;
using System.Linq;
using PhoneHost;
using Xunit;

namespace EvroVo.Tests
{
    // Plays the phone host in process, as a user does, on a storage folder that starts empty, and gives back
    // what each step printed. Disposing closes the app with Back, as the phone does, so the light ends off.
    internal sealed class PhoneRun : IDisposable
    {
        private readonly TextWriter m_consoleOut = Console.Out;
        private readonly TextWriter m_consoleError = Console.Error;
        private readonly StringWriter m_output = new StringWriter();
        private readonly StringWriter m_log = new StringWriter();
        private Phone m_phone;
        private bool m_running;

        // defaultLevel: the registry's DefaultLEDLevel (none when null); ledType: the LED driver's hardware type.
        internal PhoneRun(string defaultLevel = null, string ledType = "1")
        {
            string folder = Directory.CreateTempSubdirectory("evrovo").FullName;
            string registry = Path.Combine(folder, "registry.txt");
            File.WriteAllText(registry, null == defaultLevel ? "" : "HKEY_LOCAL_MACHINE\\Software\\HTC\\ElteDor DefaultLEDLevel " + defaultLevel + "\n");
            Environment.SetEnvironmentVariable("PHONE_ISOLATED_STORAGE", folder);
            Environment.SetEnvironmentVariable("HTC_REGISTRY_FILE", registry);
            Environment.SetEnvironmentVariable("LED_HW_TYPE", ledType);
            Console.SetOut(m_output);
            Console.SetError(m_log);
        }

        // The app's log so far.
        internal string Log
        {
            get { return m_log.ToString(); }
        }

        // The names of the light level images on a screen that `show` printed.
        internal static string LevelShown(string screen)
        {
            return string.Join(",", screen.Split('\n').Where(line => line == "  None" || line == "  Low" || line == "  Mid" || line == "  Hi").Select(line => line.Trim()));
        }

        internal string Printed(Action action)
        {
            int mark = m_output.GetStringBuilder().Length;
            action();
            return m_output.ToString().Substring(mark);
        }

        internal string Start()
        {
            return Printed(() =>
            {
                m_phone = new Phone();
                m_phone.Start();
                m_running = true;
            });
        }

        internal string Play(params string[] commands)
        {
            return Printed(() =>
            {
                foreach (string command in commands)
                {
                    Assert.True(m_running, "the app closed before: " + command);
                    m_running = m_phone.Command(command);
                }
            });
        }

        public void Dispose()
        {
            for (int i = 0; m_running && i < 5; i++)
            {
                m_running = m_phone.Command("back");
            }
            Console.SetOut(m_consoleOut);
            Console.SetError(m_consoleError);
        }
    }
}
