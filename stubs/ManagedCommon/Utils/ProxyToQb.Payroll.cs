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


        public string GetIUSRealmId() => StandIn.Value("ProxyToQb", "IUSRealmId");


        public string GetCompanyName() => StandIn.Value("ProxyToQb", "CompanyName");

        public string GetEIN() => StandIn.Value("ProxyToQb", "EIN");

        public string GetLicenseNumber() => StandIn.Value("ProxyToQb", "LicenseNumber");

        public string GetMajorVersion() => StandIn.Value("ProxyToQb", "MajorVersion");

        public string GetMinorVersion() => StandIn.Value("ProxyToQb", "MinorVersion");

        public string GetActiveSku() => StandIn.Value("ProxyToQb", "ActiveSku");

        public string GetCountry() => StandIn.Value("ProxyToQb", "Country");

        public int GetReleaseNumber() => StandIn.Number("ProxyToQb", "ReleaseNumber");

        public string GetReleaseString() => StandIn.Value("ProxyToQb", "ReleaseString");

        public string GetUserIndustry() => StandIn.Value("ProxyToQb", "UserIndustry");

        public string GetQBBuildNo() => StandIn.Value("ProxyToQb", "QBBuildNo");


        /// <summary>Sends a login/sync event to QuickBooks' tracking (Splunk): recorded.</summary>
        public void TrackLoginSync(string message)
        {
            StandIn.Record("QuickBooks", "TrackLoginSync " + message);
        }

    }
}
