// Stand-in for QuickBooks' managed trace log: messages go to standard error when QBDT_TRACE is set.
namespace ManagedCommon.Utils.Tracing
{
    using System;

    public static class TraceMessage
    {
        public static void Error(string message)
        {
            Write("Error", message);
        }

        public static void Warning(string message)
        {
            Write("Warning", message);
        }

        public static void Info(string message)
        {
            Write("Info", message);
        }

        public static void Debug(string message)
        {
            Write("Debug", message);
        }

        private static void Write(string level, string message)
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("QBDT_TRACE")))
            {
                Console.Error.WriteLine("[" + level + "] " + message);
            }
        }
    }
}
