/*
 * Sends all application logging through one static HTCLog instance, which the static constructor
 * creates once with fixed arguments so every call site shares it. Each level method passes its
 * format string and arguments straight to the matching logger method. The stopwatch methods do
 * nothing, and Tickcount logs at Info level.
 */
using HTC.Debug.Log;

namespace EvroVo
{
    public class DebugUtil
    {
        private static HTCLog logger;
        static DebugUtil()
        {
            logger = new HTCLog("ElteDor", 1);
        }

        public static void Info(string str, params object[] args)
        {
            logger.Info(str, args);
        }
        public static void Warning(string str, params object[] args)
        {
            logger.Warning(str, args);
        }
        public static void Error(string str, params object[] args)
        {
            logger.Error(str, args);
        }
        public static void Fatal(string str, params object[] args)
        {
            logger.Fatal(str, args);
        }
        public static void Reg(string str, params object[] args)
        {
            logger.Reg(str, args);
        }

        public static void BeginStopWatch()
        {
        }
        public static void EndStopWatch(string str)
        {
        }
        public static void Tickcount(string str, params object[] args)
        {
            Info(str, args);
        }
    }

}
