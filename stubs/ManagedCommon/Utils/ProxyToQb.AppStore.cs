// Stand-in for QuickBooks' managed proxy: values from [ProxyToQb] of the settings file.
namespace ManagedCommon.Utils
{
    using StandIns;

    public partial class ProxyToQb
    {
        public string GetCompanyNameForEmail()
        {
            return StandIn.Value("ProxyToQb", "CompanyNameForEmail");
        }

        public string GetDistributionChannel()
        {
            return StandIn.Value("ProxyToQb", "DistributionChannel");
        }

        public string GetInstallNo()
        {
            return StandIn.Value("ProxyToQb", "InstallNo");
        }

        public int GetSeats()
        {
            return StandIn.Number("ProxyToQb", "Seats");
        }
    }
}
