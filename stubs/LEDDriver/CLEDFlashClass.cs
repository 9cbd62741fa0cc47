// Stand-in of the native camera-LED driver (the COM class behind ILEDFlashInterface), compiled into the app.
// It keeps the level of the one LED, prints each level it is set to as the light shows it, and reports the
// hardware type that LED_HW_TYPE gives (0 none, 1 LED flash, 2 xenon flash, 3 both; 1 by default).
using System;

namespace EvroVo
{
    class CLEDFlashClass : ILEDFlashInterface
    {
        private static readonly string[] s_levelNames = { "off", "low", "mid", "high" };

        private static int s_level;

        public void SetLEDState(int LED_LEVEL, int LED_MODE, out int lRet)
        {
            s_level = LED_LEVEL;
            Console.WriteLine("LED: " + (0 <= s_level && s_level < s_levelNames.Length ? s_levelNames[s_level] : s_level.ToString()));
            lRet = 0;
        }

        public void GetLEDHWType(out int type)
        {
            string setting = Environment.GetEnvironmentVariable("LED_HW_TYPE");
            type = null == setting ? 1 : int.Parse(setting);
        }
    }
}
