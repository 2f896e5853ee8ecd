using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;

namespace QuickBooks.AppShell.Plugins.Common
{
    /// <summary>What every plug-in's JS object can ask of QuickBooks: the company, the signed-in user, installed
    /// versions, and QuickBooks commands.</summary>
    class CommonBusinessLogic
    {
        private const string OAuthSDKOrgName = "Intuit";
        private const string OAuthSDKProductName = "QuickBooks OAuth SDK";
        private const string OAuthSDKBinaryName = "QBOAuthSDK.dll";

        public string GetRealmId()
        {
            return CommonPluginHelper.GetRealmId();
        }

        public string GetIUSUserId()
        {
            return new ProxyToQb().GetIUSUserId();
        }

        public string GetInternalRecNumFromListIDForCOA(string sdkListId)
        {
            return CommonPluginHelper.GetInternalRecNumFromListIDForCOA(sdkListId).ToString();
        }

        public string getInstalledQBVersionsJSON(bool onlyMajorVersions)
        {
            string installedQBVersionsJson = string.Empty;
            CommonPluginHelper.GetInstalledQBVersionsAsJson(ref installedQBVersionsJson, onlyMajorVersions);
            return installedQBVersionsJson;
        }

        /// <summary>The installed OAuth SDK versions, comma-separated, into versions; returns how many there are.</summary>
        public int getInstalledOAuthSDKVersions(ref string versions, ref int retCode)
        {
            return CommonPluginHelper.getInstalledBinaryVersionsForProductOrgSerialized(OAuthSDKOrgName, OAuthSDKProductName,
                OAuthSDKBinaryName, 0, string.Empty, ref versions, ref retCode);
        }

        public bool ExecuteQBCommand(string browserInstanceId, bool synchronous, string command)
        {
            TraceMessage.Info("CommonBusinessLogic::ExecuteQBCommand " + command + " for browser " + browserInstanceId);
            return new ProxyToQb().ExecQBCommand(command, synchronous);
        }
    }
}
