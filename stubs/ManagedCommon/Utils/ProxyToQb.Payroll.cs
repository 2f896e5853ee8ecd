// Stand-in for QuickBooks' managed proxy: values from [ProxyToQb] and [ACE] of the settings file; commands are recorded.
namespace ManagedCommon.Utils
{
    using StandIns;

    public partial class ProxyToQb
    {
        /// <summary>A payroll subscription is a paid one: never active, whatever the settings file says.</summary>
        public bool HasActivePayrollSubscription()
        {
            return false;
        }

        public string GetIUSRealmId()
        {
            return StandIn.Value("ProxyToQb", "IUSRealmId");
        }

        public string GetCompanyName()
        {
            return StandIn.Value("ProxyToQb", "CompanyName");
        }

        public string GetEIN()
        {
            return StandIn.Value("ProxyToQb", "EIN");
        }

        public string GetLicenseNumber()
        {
            return StandIn.Value("ProxyToQb", "LicenseNumber");
        }

        public string GetMajorVersion()
        {
            return StandIn.Value("ProxyToQb", "MajorVersion");
        }

        public string GetMinorVersion()
        {
            return StandIn.Value("ProxyToQb", "MinorVersion");
        }

        public string GetActiveSku()
        {
            return StandIn.Value("ProxyToQb", "ActiveSku");
        }

        public string GetCountry()
        {
            return StandIn.Value("ProxyToQb", "Country");
        }

        public int GetReleaseNumber()
        {
            return StandIn.Number("ProxyToQb", "ReleaseNumber");
        }

        public string GetReleaseString()
        {
            return StandIn.Value("ProxyToQb", "ReleaseString");
        }

        public string GetUserIndustry()
        {
            return StandIn.Value("ProxyToQb", "UserIndustry");
        }

        public string GetQBBuildNo()
        {
            return StandIn.Value("ProxyToQb", "QBBuildNo");
        }

        /// <summary>Sends a login/sync event to QuickBooks' tracking (Splunk): recorded.</summary>
        public void TrackLoginSync(string message)
        {
            StandIn.Record("QuickBooks", "TrackLoginSync " + message);
        }
    }
}
