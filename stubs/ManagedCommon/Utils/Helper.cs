// Stand-in for QuickBooks' managed helpers: tracking events go to Splunk and the data lake (a server), so they are recorded.
namespace ManagedCommon.Utils
{
    using StandIns;

    public partial class Helper
    {
        public static void TrackingToSplunkAndDataLake(string eventName, string transId, string errorMsg, string remarks)
        {
            StandIn.Record("Splunk", "TrackingToSplunkAndDataLake " + eventName + " | " + transId + " | " + errorMsg + " | " + remarks);
        }
    }
}
