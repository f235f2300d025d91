using System;

namespace Shared.Utilities
{
    /// <summary>
    /// Debug log written to the standard output: time, level, tag and the message, formatted with
    /// its arguments when it has any (a message with no arguments is written as it is).
    /// </summary>
    public static class Logger
    {
        public static void I(string tag, string format, params object[] args) { Write("I", tag, format, args); }

        public static void W(string tag, string format, params object[] args) { Write("W", tag, format, args); }

        public static void E(string tag, string format, params object[] args) { Write("E", tag, format, args); }

        public static void E(string tag, Exception ex) { Write("E", tag, "{0}", new object[] { ex }); }

        private static void Write(string level, string tag, string format, object[] args)
        {
            string message = format;
            if (args != null && args.Length > 0)
            {
                try { message = string.Format(format, args); }
                catch (FormatException) { message = format + " " + string.Join(", ", args); }
            }
            Console.WriteLine("{0:HH:mm:ss.fff} {1}/{2}: {3}", DateTime.Now, level, tag, message);
        }
    }
}
