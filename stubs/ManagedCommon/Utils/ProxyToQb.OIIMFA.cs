// Stand-in for QuickBooks' managed proxy: values from [ProxyToQb] of the settings file; commands are recorded.
namespace ManagedCommon.Utils
{
    using StandIns;

    public partial class ProxyToQb
    {
        public string GetCompanyName()
        {
            return StandIn.Value("ProxyToQb", "CompanyName");
        }

        public bool IsAdminUser()
        {
            return StandIn.Flag("ProxyToQb", "IsAdminUser");
        }
    }
}
