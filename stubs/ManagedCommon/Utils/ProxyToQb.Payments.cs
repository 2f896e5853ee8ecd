// Stand-in for QuickBooks' managed proxy: the company preferences, ACE, facts, customer and reconciliation reads of the
// QB Browser and Payments windows. Values from [ProxyToQb] (one key per member; a look-up takes
// Name.<argument>.<argument>..., the browser id left out), [ACE], [Facts], [Preferences], [UserPreferences],
// [CloudConfig] and [DCE:section]; writes and commands are recorded.
namespace ManagedCommon.Utils
{
    using System.Text;
    using StandIns;

    public partial class ProxyToQb
    {
        private static bool Flag(string member)
        {
            return StandIn.Flag("ProxyToQb", member);
        }

        private static string Lookup(string member, params object[] args)
        {
            return StandIn.Value("ProxyToQb", member + "." + string.Join(".", args));
        }

        private static bool Write(string call)
        {
            StandIn.Record("QuickBooks", call);
            return !StandIn.Flag("ProxyToQb", "RefuseCommands");
        }

        public bool GetIsInventoryEnabled()
        {
            return Flag("GetIsInventoryEnabled");
        }

        public bool IsTimeTrackingEnabled()
        {
            return Flag("IsTimeTrackingEnabled");
        }

        public bool isAccountNumbersEnabled()
        {
            return Flag("isAccountNumbersEnabled");
        }

        public bool isInProductMessagingEnabled()
        {
            return Flag("isInProductMessagingEnabled");
        }

        public bool isSalesTaxEnabled()
        {
            return Flag("isSalesTaxEnabled");
        }

        public bool isTen99Enabled()
        {
            return Flag("isTen99Enabled");
        }

        public bool IsPurchaseOrderEnabled()
        {
            return Flag("IsPurchaseOrderEnabled");
        }

        public bool isProductIsPRO()
        {
            return Flag("isProductIsPRO");
        }

        public bool IsSampleCoFile()
        {
            return Flag("IsSampleCoFile");
        }

        public bool isCompanyNetworkEnabled()
        {
            return Flag("isCompanyNetworkEnabled");
        }

        public bool IsSalesOrderEnabled()
        {
            return Flag("IsSalesOrderEnabled");
        }

        public bool isCompanyFileOpen()
        {
            return Flag("isCompanyFileOpen");
        }

        public bool isDisabledOTMMsPref()
        {
            return Flag("isDisabledOTMMsPref");
        }

        public bool IsAdminUser()
        {
            return Flag("IsAdminUser");
        }

        public string DBGetUTCTime()
        {
            return StandIn.Value("ProxyToQb", "DBGetUTCTime");
        }

        /// <summary>The payroll subscription state: none (0), whatever the settings file says.</summary>
        public long getPayrollState()
        {
            return 0;
        }

        public string GetSBSSettingsUrl(string key)
        {
            return Lookup("GetSBSSettingsUrl", key);
        }

        /// <summary>[ProxyToQb] isComponentMaximized.&lt;page&gt;.&lt;component&gt;; the given default when not set.</summary>
        public bool isComponentMaximized(string pageID, string componentID, bool defValue)
        {
            string value = Lookup("isComponentMaximized", pageID, componentID);
            return value.Length == 0 ? defValue : StandIn.Flag("ProxyToQb", "isComponentMaximized." + pageID + "." + componentID);
        }

        public bool ComponentIsMaximized(string pageID, string componentID, bool value)
        {
            return Write("ComponentIsMaximized " + pageID + " " + componentID + " " + value);
        }

        public void SetDisabledOTMMsPref(bool value)
        {
            Write("SetDisabledOTMMsPref " + value);
        }

        public bool EvaluateAceExpression(string expression)
        {
            return StandIn.Flag("ACE", expression);
        }

        public string GetACEVariableValue(string aceKey)
        {
            return StandIn.Value("ACE", aceKey);
        }

        public string GetFactValue(string factKey)
        {
            return StandIn.Value("Facts", factKey);
        }

        public void GetUserDBPreferences(string prefKey, StringBuilder prefValue)
        {
            prefValue.Append(StandIn.Value("UserPreferences", prefKey));
        }

        public void SetUserDBPreferences(string prefKey, string prefValue)
        {
            Write("SetUserDBPreferences " + prefKey + "=" + prefValue);
        }

        public void ReadPreferencesFromDB(string preferenceName, StringBuilder prefValue, bool isUserPreference)
        {
            prefValue.Append(StandIn.Value("Preferences", preferenceName));
        }

        /// <summary>Runs a QuickBooks command (qbw:...), now or delayed: recorded; true when QuickBooks is set to take it.</summary>
        public bool ProcessQBCommand(string command, bool isDelayed)
        {
            return Write("ProcessQBCommand " + command);
        }

        /// <summary>A service URL: the cloud configuration's [CloudConfig] cloudKey, else [DCE:dceSection] dceKey.</summary>
        public string GetURLFromConfig(string cloudKey, string dceSection, string dceKey)
        {
            string url = StandIn.Value("CloudConfig", cloudKey);
            return url.Length > 0 ? url : StandIn.Value("DCE:" + dceSection, dceKey);
        }

        // customers and items
        public string GetAllCustomerNamesInBatch(int nStartingPos, int nBatchCount)
        {
            return Lookup("GetAllCustomerNamesInBatch", nStartingPos, nBatchCount);
        }

        public string SearchCustomerName(string query, int limit, bool includeJob)
        {
            return Lookup("SearchCustomerName", query, limit, includeJob);
        }

        public string GetCustomerInfo(string customerName)
        {
            return Lookup("GetCustomerInfo", customerName);
        }

        public string GetCustomerInfoByIds(string customerJson)
        {
            return Lookup("GetCustomerInfoByIds", customerJson);
        }

        public string GetQBCustomersData(string name, string browserInstanceId)
        {
            return Lookup("GetQBCustomersData", name);
        }

        public string SearchQBCustomersName(string query, int limit, bool includeJob, string browserInstanceId)
        {
            return Lookup("SearchQBCustomersName", query, limit, includeJob);
        }

        public string GetAllQBCustomersData(string browserInstanceId, int nStartingPos, int nBatchCount)
        {
            return Lookup("GetAllQBCustomersData", nStartingPos, nBatchCount);
        }

        public string GetAllQBCustomerNames(string browserInstanceId, int nStartingPos, int nBatchCount)
        {
            return Lookup("GetAllQBCustomerNames", nStartingPos, nBatchCount);
        }

        public string SearchQBLineItemName(string query, int limit, string browserInstanceId)
        {
            return Lookup("SearchQBLineItemName", query, limit);
        }

        public string CreateCustomer(string customerJson)
        {
            Write("CreateCustomer " + customerJson);
            return StandIn.Value("ProxyToQb", "CreateCustomer");
        }

        public string TrackPaymentLink()
        {
            Write("TrackPaymentLink");
            return StandIn.Value("ProxyToQb", "TrackPaymentLink");
        }

        // reconciliation of payments deposits
        public string GetEInvoicedTransactionsForRecon(string startDate, string endDate, int nStartingRecNum, int nMaxRetCount, string browserInstanceId)
        {
            return Lookup("GetEInvoicedTransactionsForRecon", startDate, endDate, nStartingRecNum, nMaxRetCount);
        }

        public string GetReconPaymentDataFromQuickBooks(string clearedStartDate, string unclearedStartDate, string endDate, string browserInstanceId)
        {
            return Lookup("GetReconPaymentDataFromQuickBooks", clearedStartDate, unclearedStartDate, endDate);
        }

        public string GetReconFeeDataFromQuickBooks(string startDate, string endDate, string browserInstanceId)
        {
            return Lookup("GetReconFeeDataFromQuickBooks", startDate, endDate);
        }

        public string GetReconBatchDataFromQuickBooks(string startDate, string endDate, string browserInstanceId)
        {
            return Lookup("GetReconBatchDataFromQuickBooks", startDate, endDate);
        }

        public string GetQBTransactionIDForRecNum(string recNo, string browserInstanceId)
        {
            return Lookup("GetQBTransactionIDForRecNum", recNo);
        }
    }
}
