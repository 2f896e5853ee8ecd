// Stand-in for QuickBooks' managed proxy: values from [ProxyToQb] of the settings file; commands are recorded.
namespace ManagedCommon.Utils
{
    using StandIns;

    public partial class ProxyToQb
    {
        public string GetEIN() => StandIn.Value("ProxyToQb", "EIN");
        public string GetLicenseNumber() => StandIn.Value("ProxyToQb", "LicenseNumber");
        public string GetInstallNo() => StandIn.Value("ProxyToQb", "InstallNo");
        public string GetMajorVersion() => StandIn.Value("ProxyToQb", "MajorVersion");
        public int GetQBMajorVersion() => StandIn.Number("ProxyToQb", "MajorVersion");
        public string GetMinorVersion() => StandIn.Value("ProxyToQb", "MinorVersion");
        public int GetReleaseNumber() => StandIn.Number("ProxyToQb", "ReleaseNumber");
        public string GetReleaseString() => StandIn.Value("ProxyToQb", "ReleaseString");
        public string GetBuildNumber() => StandIn.Value("ProxyToQb", "BuildNumber");
        public string GetQBBuildNo() => StandIn.Value("ProxyToQb", "QBBuildNo");
        public string GetActiveSku() => StandIn.Value("ProxyToQb", "ActiveSku");
        public int GetSeats() => StandIn.Number("ProxyToQb", "Seats");
        public string GetCountry() => StandIn.Value("ProxyToQb", "Country");
        public string GetCompanyName() => StandIn.Value("ProxyToQb", "CompanyName");
        public string GetUserIndustry() => StandIn.Value("ProxyToQb", "UserIndustry");
        public string GetPaymentAuthId() => StandIn.Value("ProxyToQb", "PaymentAuthId");

        /// <summary>A subscription answer: never active here, whatever the settings say.</summary>
        public bool HasActivePayrollSubscription() => false;

        /// <summary>An ACE (feature rule) expression: [ACE] expression=1 or true.</summary>
        public bool EvaluateAceExpression(string expression) => StandIn.Flag("ACE", expression);

        public string GetACEVariableValue(string variable) => StandIn.Value("ACE", variable);

        /// <summary>Login tracking sent on to QuickBooks' telemetry: recorded.</summary>
        public void TrackLoginSync(string message)
        {
            StandIn.Record("QuickBooks", "TrackLoginSync " + message);
        }

        /// <summary>Runs a QuickBooks command (qbw:...): recorded; true when QuickBooks is set to take it.</summary>
        public bool ProcessQBCommand(string command, bool synchronous)
        {
            StandIn.Record("QuickBooks", "ProcessQBCommand " + command);
            return !StandIn.Flag("ProxyToQb", "RefuseCommands");
        }
    }
}
