// Stand-in for QuickBooks' managed helpers: the Splunk / data-lake tracking, recorded.
namespace ManagedCommon.Utils
{
    using StandIns;

    public partial class Helper
    {
        public static void TrackingToSplunkAndDataLake(string eventName, string transId, string errorMsg, string remarks)
        {
            StandIn.Record("QuickBooks", "TrackingToSplunkAndDataLake " + string.Join(" | ", eventName, transId, errorMsg, remarks));
        }
    }
}
