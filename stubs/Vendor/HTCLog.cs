// Stand-in of the vendor logger HTC.Debug.Log: a line to standard error for each message.
using System;

namespace HTC.Debug.Log
{
    public class HTCLog
    {
        private readonly string m_tag;

        public HTCLog(string tag, int level)
        {
            m_tag = tag;
        }

        public void Info(string format, params object[] args)
        {
            Write("Info", format, args);
        }

        public void Warning(string format, params object[] args)
        {
            Write("Warning", format, args);
        }

        public void Error(string format, params object[] args)
        {
            Write("Error", format, args);
        }

        public void Fatal(string format, params object[] args)
        {
            Write("Fatal", format, args);
        }

        public void Reg(string format, params object[] args)
        {
            Write("Reg", format, args);
        }

        // A message with no arguments is written as it is, braces and all.
        private void Write(string level, string format, object[] args)
        {
            Console.Error.WriteLine("[" + m_tag + "][" + level + "] " + (0 == args.Length ? format : string.Format(format, args)));
        }
    }
}
