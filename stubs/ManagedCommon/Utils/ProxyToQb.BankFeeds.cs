// Stand-in for QuickBooks' managed proxy: the product values that the bank-feeds, CAMPS and Plus migration windows read
// besides the others, from [ProxyToQb] of the settings file.
namespace ManagedCommon.Utils
{
    using StandIns;

    public partial class ProxyToQb
    {
        public int GetQBMajorVersion()
        {
            return StandIn.Number("ProxyToQb", "MajorVersion");
        }

        public string GetBuildNumber()
        {
            return StandIn.Value("ProxyToQb", "BuildNumber");
        }

        public string GetPaymentAuthId()
        {
            return StandIn.Value("ProxyToQb", "PaymentAuthId");
        }
    }
}
