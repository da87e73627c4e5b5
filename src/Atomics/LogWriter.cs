using System;

namespace IxviDor.Atomics
{
    /// <summary>
    /// One log for the whole process; lines go to the console while it is enabled.
    /// </summary>
    public class LogWriter
    {
        private static readonly LogWriter instance = new LogWriter();

        public bool Enabled { get; set; }

        private LogWriter()
        {
        }

        public static LogWriter Instance()
        {
            return instance;
        }

        public void WriteLine(string line)
        {
            if (Enabled)
                Console.WriteLine(line);
        }
    }
}
