/*
 * Supplies the launch settings for an MDI receipt window: Url, EnableFileDownload and HapId are
 * recomputed from configuration on each read, with the attribute values as fixed fallbacks. The
 * URL carries the realm id and company file guid as query parameters. Its base comes from an INI
 * E2E switch first, then a SNAP_AND_STORE config entry, then the built-in default. Each lookup
 * logs its own exceptions and keeps its default.
 */
using System;
using ManagedCommon.Utils.Tracing;
using System.Dynamic;
using QuickBooks.AppShell.Plugins.Common;
using ManagedConfigEngine;
using System.Security.Principal;
using IPPLogin;

namespace QuickBooks.AppShell.Plugins.SASPlugin
{
    [AppShellPlugin("SASPlugin", "https://receipt-capture.example/app/receipt-capture-ui/receipts",
        "MDI", "YOUR_APP_ID", AuthRealmRequired = "true",WindowTitle = "Receipt Management" , 
        Width = "1024",Height ="768",MinWidth = "1024", MinHeight = "768",BringMDIWindowToTop = "true", 
        IsWindowResizable = "True", HapId = "article000008", EnableFileDownload = "False")]

    class SASPlugin
    {
        public string Url
        {
            get
            {
                return GetSASPluginURL();
            }
        }

        private string GetSASPluginURL()
        {
            string sSasPluginURL = "https://receipt-capture.example/app/receipt-capture-ui/receipts";
            try
            {
                string isE2EEnabled = string.Empty;
                string realmId = CommonBizObjects.Instance.GetRealmId();
                string guid = CommonBizObjects.Instance.GetCompanyFileGuid();
                // For realm "123" and guid "abc" the suffix is "?realmId=123&guid=abc".
                string requestSuffix = "?realmId=" + realmId + "&guid=" + guid;
                ConfigHelper.GetValueFromINI("SASPlugin", "E2EEnabled", out isE2EEnabled);

                // Only the exact string "1" selects the E2E host, and that branch returns before
                // the config override is read.
                if(!string.IsNullOrEmpty(isE2EEnabled) && isE2EEnabled.Equals("1"))
                {
                    sSasPluginURL = "https://receipt-capture-e2e.example/app/receipt-capture-ui/receipts" + requestSuffix;
                    return sSasPluginURL;
                }
                // The suffix is appended before the config lookup, so an exception there still
                // returns the default base with the suffix.
                sSasPluginURL += requestSuffix;
                 
                string Url = ConfigEngine.Instance.GetValue("SNAP_AND_STORE", "SNAP_AND_STORE_PLUGIN_URL");
                if (!string.IsNullOrEmpty(Url))
                {
                    // A non-empty entry replaces only the base; the suffix stays.
                    sSasPluginURL = Url + requestSuffix;
                }

            }
            catch (Exception ex)
            {
                // just return original
                TraceMessage.Error("SnapAndStore::GetSASPluginURL, some problem occured, will return default url!! Exception:" + ex.Message);
            }
            
            return sSasPluginURL;
        }

        #region New Properties EnableFileDownload
        public string EnableFileDownload
        {
            get
            {
                return IsDownloadHandlerEnabled();
            }
        }

        /// <summary>
        /// Unlike AddDocsPlugin, downloads are off by default, and only a numeric entry equal to 1
        /// turns them on. "2" keeps "False", and non-numeric text throws in Convert.ToInt32, is
        /// logged, and also keeps "False".
        /// </summary>
        private string IsDownloadHandlerEnabled()
        {
            string IsDlHandlerEnabled = "False"; // by default, Download Handler is Disabled

            try
            {
                string downloadConfigEntry = ConfigEngine.Instance.GetValue("SNAP_AND_STORE", "DOWNLOAD_HANDLER_ENABLED");
                if (!string.IsNullOrEmpty(downloadConfigEntry))
                {
                    if (Convert.ToInt32(downloadConfigEntry) == 1)
                        IsDlHandlerEnabled = "True"; // if 'value' is 1, Download handler is enabled, else disabled
                }
            }
            catch (Exception ex)
            {
                // just return original
                TraceMessage.Error("SnapAndStore::IsDownloadHandlerEnabled, some problem occured, will returning default IsDownloadHandlerEnabled Exception:" + ex.Message);
            }

            return IsDlHandlerEnabled;
        }
        #endregion

        #region New Properties HapId

        public string HapId
        {
            get
            {
                return GetHapId();
            }
        }

        /// <summary>
        /// A non-empty HAP_ID entry in SNAP_AND_STORE replaces the built-in id.
        /// </summary>
        private string GetHapId()
        {
            string sHapId = "article000008";

            try
            {
                string Id = ConfigEngine.Instance.GetValue("SNAP_AND_STORE", "HAP_ID");
                if (!string.IsNullOrEmpty(Id))
                {
                    sHapId = Id;
                }
            }
            catch (Exception ex)
            {
                // just return original
                TraceMessage.Error("SnapAndStore::GetHapId, some problem occured, will returning default HapId Exception:" + ex.Message);
            }

            return sHapId;
        }

        #endregion
    }
}
