// Stand-in for QuickBooks' managed proxy: the company preferences that PrefsBizObject reads, from [ProxyToQb]; writes
// are recorded.
namespace ManagedCommon.Utils
{
    using System.Text;
    using StandIns;

    public partial class ProxyToQb
    {
        public bool GetIsInventoryEnabled() => StandIn.Flag("ProxyToQb", "IsInventoryEnabled");

        public bool IsTimeTrackingEnabled() => StandIn.Flag("ProxyToQb", "IsTimeTrackingEnabled");

        public bool isAccountNumbersEnabled() => StandIn.Flag("ProxyToQb", "IsAccountNumbersEnabled");

        public bool isInProductMessagingEnabled() => StandIn.Flag("ProxyToQb", "IsInProductMessagingEnabled");

        public bool isSalesTaxEnabled() => StandIn.Flag("ProxyToQb", "IsSalesTaxEnabled");

        public bool isTen99Enabled() => StandIn.Flag("ProxyToQb", "IsTen99Enabled");

        public bool IsPurchaseOrderEnabled() => StandIn.Flag("ProxyToQb", "IsPurchaseOrderEnabled");

        public bool IsSalesOrderEnabled() => StandIn.Flag("ProxyToQb", "IsSalesOrderEnabled");

        public bool isProductIsPRO() => StandIn.Flag("ProxyToQb", "IsProductIsPRO");

        public bool IsSampleCoFile() => StandIn.Flag("ProxyToQb", "IsSampleCoFile");

        public bool isCompanyNetworkEnabled() => StandIn.Flag("ProxyToQb", "IsCompanyNetworkEnabled");

        public bool isCompanyFileOpen() => StandIn.Flag("ProxyToQb", "IsCompanyFileOpen");

        public bool isDisabledOTMMsPref() => StandIn.Flag("ProxyToQb", "IsDisabledOTMMsPref");

        /// <summary>The company's payroll state (a subscription answer): none (0) unless a test granted a subscription.</summary>
        public int getPayrollState() => payrollSubscriptionForTest ? 1 : 0;

        /// <summary>A URL of the SBS settings: [ProxyToQb] SBSSettingsUrl.name.</summary>
        public string GetSBSSettingsUrl(string name) => StandIn.Value("ProxyToQb", "SBSSettingsUrl." + name);

        /// <summary>[ProxyToQb] Fact.name</summary>
        public string GetFactValue(string name) => StandIn.Value("ProxyToQb", "Fact." + name);

        /// <summary>An ACE expression: true when [ACE] has it set to 1/true.</summary>
        public bool EvaluateAceExpression(string expression) => StandIn.Flag("ACE", expression);

        /// <summary>[ProxyToQb] Maximized.page.component; defValue when not set.</summary>
        public bool isComponentMaximized(string pageID, string componentID, bool defValue)
        {
            string value = StandIn.Value("ProxyToQb", "Maximized." + pageID + "." + componentID);
            return value.Length == 0 ? defValue : StandIn.Flag("ProxyToQb", "Maximized." + pageID + "." + componentID);
        }

        public bool ComponentIsMaximized(string pageID, string componentID, bool value)
        {
            StandIn.Record("QuickBooks", "ComponentIsMaximized " + pageID + " " + componentID + " " + value);
            return value;
        }

        /// <summary>A user preference of the company file: [ProxyToQb] UserPref.name, appended to value.</summary>
        public void GetUserDBPreferences(string name, StringBuilder value)
        {
            value.Append(StandIn.Value("ProxyToQb", "UserPref." + name));
        }

        public void SetUserDBPreferences(string name, string value)
        {
            StandIn.Record("QuickBooks", "SetUserDBPreferences " + name + "=" + value);
        }

        public void SetDisabledOTMMsPref(bool value)
        {
            StandIn.Record("QuickBooks", "SetDisabledOTMMsPref " + value);
        }
    }
}
