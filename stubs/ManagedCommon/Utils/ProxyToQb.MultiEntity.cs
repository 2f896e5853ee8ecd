// Stand-in for QuickBooks' managed proxy: values from [ProxyToQb] of the settings file; commands are recorded.
namespace ManagedCommon.Utils
{
    using StandIns;

    public partial class ProxyToQb
    {
        /// <summary>The open company's name as QuickBooks puts it in e-mails.</summary>
        public string GetCompanyNameForEmail()
        {
            return StandIn.Value("ProxyToQb", "CompanyNameForEmail");
        }
    }
}
