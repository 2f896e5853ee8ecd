// Stand-in for QuickBooks' managed proxy: values from [ProxyToQb] of the settings file; commands are recorded.
namespace ManagedCommon.Utils
{
    using StandIns;

    public partial class ProxyToQb
    {
        public int GetQBMajorVersion()
        {
            return StandIn.Number("ProxyToQb", "MajorVersion");
        }
    }
}
