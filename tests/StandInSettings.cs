using System;
using System.IO;
using StandIns;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Writes the test's own settings file, points QBDT_STANDIN at it and clears the record.</summary>
    static class StandInSettings
    {
        public static void Write(string ini)
        {
            string path = Path.Combine(Path.GetTempPath(), "qbdt-standin-test-" + System.Diagnostics.Process.GetCurrentProcess().Id + ".ini");
            File.WriteAllText(path, ini);
            Environment.SetEnvironmentVariable("QBDT_STANDIN", path);
            StandIn.ClearRecords();
        }
    }
}
