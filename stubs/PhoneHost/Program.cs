// The phone host's start: starts the app, then answers one command a line from standard input.
using System;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main()
        {
            Phone phone = new Phone();
            phone.Start();
            string line;
            while (null != (line = Console.ReadLine()) && phone.Command(line))
            {
            }
        }
    }
}
