using System;
using System.IO;
using BrowserCore.Interfaces;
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

    /// <summary>A file that a page asks to download.</summary>
    class DownloadItem : IBrowserDownloadItem
    {
        public string OriginalUrl => "https://files.test/receipts.csv";
        public string SuggestedFileName => "receipts.csv";
    }
}
