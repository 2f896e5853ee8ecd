// Stand-in for QuickBooks' managed helpers: the Splunk and data-lake tracking, recorded (it reaches a server).
namespace ManagedCommon.Utils
{
    using StandIns;

    public partial class Helper
    {
        /// <summary>One tracking event; some callers leave out the remarks.</summary>
        public static void TrackingToSplunkAndDataLake(string eventName, string transId, string errorMsg, string remarks = "")
        {
            StandIn.Record("QuickBooks", "TrackingToSplunkAndDataLake " + eventName + " " + transId + " " + errorMsg + " " + remarks);
        }
    }
}
