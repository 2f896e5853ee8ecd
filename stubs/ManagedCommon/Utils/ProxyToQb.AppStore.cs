// Stand-in for QuickBooks' managed proxy: values from [ProxyToQb] of the settings file; commands are recorded.
namespace ManagedCommon.Utils
{
    using StandIns;

    public partial class ProxyToQb
    {
        public string GetCompanyNameForEmail()
        {
            return StandIn.Value("ProxyToQb", "CompanyNameForEmail");
        }

        public string GetReleaseString()
        {
            return StandIn.Value("ProxyToQb", "ReleaseString");
        }

        public string GetDistributionChannel()
        {
            return StandIn.Value("ProxyToQb", "DistributionChannel");
        }

        public string GetLicenseNumber()
        {
            return StandIn.Value("ProxyToQb", "LicenseNumber");
        }

        public string GetInstallNo()
        {
            return StandIn.Value("ProxyToQb", "InstallNo");
        }

        public string GetActiveSku()
        {
            return StandIn.Value("ProxyToQb", "ActiveSku");
        }

        public int GetSeats()
        {
            return StandIn.Number("ProxyToQb", "Seats");
        }

        public string GetMajorVersion()
        {
            return StandIn.Value("ProxyToQb", "MajorVersion");
        }

        /// <summary>Runs a QuickBooks command (qbw:...): recorded; true when QuickBooks is set to take it.</summary>
        public bool ProcessQBCommand(string command, bool synchronous)
        {
            StandIn.Record("QuickBooks", "ProcessQBCommand " + command);
            return !StandIn.Flag("ProxyToQb", "RefuseCommands");
        }
    }
}
