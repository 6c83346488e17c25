using System;

namespace Core
{
    /// <summary>
    /// Writes the program's log lines to the console's error stream.
    /// </summary>
    public static class Logging
    {
        public static void Log(string message)
        {
            // Every level goes to standard error, not standard output.
            Write("INFO", message);
        }

        public static void Warning(string message)
        {
            Write("WARN", message);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        /// <summary>
        /// args go through string.Format, so a literal brace must be doubled, as {{. A call with
        /// only a message picks the overload above and is not formatted.
        /// </summary>
        public static void Error(string format, params object[] args)
        {
            Write("ERROR", string.Format(format, args));
        }

        private static void Write(string level, string message)
        {
            // Local time of day with milliseconds and no date, for example "14:03:07.125 WARN low
            // memory".
            Console.Error.WriteLine("{0:HH:mm:ss.fff} {1} {2}", DateTime.Now, level, message);
        }
    }
}
