// Stand-in support for the host: the settings file (QBDT_STANDIN) that every stand-in answers from, and the record of
// every call that would change QuickBooks or reach a server. Not a host class: the stand-ins share it.
namespace StandIns
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;

    public static class StandIn
    {
        private static readonly List<string> records = new List<string>();

        /// <summary>The value of key in [section] of the settings file; "" when the file, section or key is missing.</summary>
        public static string Value(string section, string key)
        {
            string path = Environment.GetEnvironmentVariable("QBDT_STANDIN");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return string.Empty;
            }

            bool inSection = false;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("["))
                {
                    inSection = string.Equals(line.TrimStart('[').TrimEnd(']'), section, StringComparison.OrdinalIgnoreCase);
                }
                else if (inSection && line.Contains("=") && !line.StartsWith(";") && !line.StartsWith("#"))
                {
                    int eq = line.IndexOf('=');
                    if (string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return line.Substring(eq + 1).Trim();
                    }
                }
            }

            return string.Empty;
        }

        public static bool Flag(string section, string key)
        {
            string value = Value(section, key);
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        public static int Number(string section, string key)
        {
            int.TryParse(Value(section, key), out int n);
            return n;
        }

        /// <summary>Prints "host: call" on one line and keeps it.</summary>
        public static void Record(string host, string call)
        {
            string line = host + ": " + call;
            lock (records)
            {
                records.Add(line);
            }
            Console.WriteLine(line);
        }

        /// <summary>What reached the host so far: the managed stand-ins' lines, then the native ones.</summary>
        public static IList<string> Records
        {
            get
            {
                List<string> all;
                lock (records)
                {
                    all = new List<string>(records);
                }
                all.AddRange(NativeRecords().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
                return all;
            }
        }

        public static void ClearRecords()
        {
            lock (records)
            {
                records.Clear();
            }
            NativeClearRecords();
        }

        // the record that every native stand-in shares (stubs/native/standin.c)
        [DllImport("libstandin.so", EntryPoint = "StandInRecords", CallingConvention = CallingConvention.Cdecl)]
        private static extern string NativeRecords();

        [DllImport("libstandin.so", EntryPoint = "StandInClearRecords", CallingConvention = CallingConvention.Cdecl)]
        private static extern void NativeClearRecords();
    }
}
