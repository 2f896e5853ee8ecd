/*
 * Supplies the launch settings for a modal document-adding browser window: a host reads Url,
 * EnableFileDownload and HapId, and each is recomputed from configuration on every read, with the
 * attribute holding fixed fallbacks. The URL combines an addTo value taken from the JSON Context
 * with the realm id and company file guid. Its base address comes from an INI E2E switch first,
 * then a config entry, then the built-in default. Context must be set before Url is read, or addTo
 * comes out empty. Every lookup catches and logs its own exceptions and keeps its default.
 */
using ManagedCommon.Utils.Tracing;
using ManagedConfigEngine;
using Newtonsoft.Json;
using QuickBooks.AppShell.Plugins.Common;
using System;

namespace QuickBooks.AppShell.Plugins.SASPlugin
{
    [AppShellPlugin("AddDocsPlugin", "https://receipt-capture.example/app/receipt-capture-ui/adddocs",
        "Modal", "YOUR_APP_ID", AuthRealmRequired = "true", WindowTitle = "Add documents", Width = "1160", Height = "850", MinWidth = "1160", MinHeight = "850", 
        BringMDIWindowToTop = "true", IsWindowResizable = "True", HapId ="article000731", EnableFileDownload = "True")]
    class AddDocsPlugin
    {
        public string Url
        {
            get
            {
                return GetAddDocsPluginURL();
            }
        }

        private string AppendStringHelper(String key, String val)
        {
            return key+val;
        }

        private string GetAddDocsPluginURL()
        {
            string sAddDocsPluginURL = "https://receipt-capture.example/app/receipt-capture-ui/adddocs";
            try
            {
                string isE2EAddDocsEnabled = string.Empty;
                string E2EAddDocsBuildDetail = string.Empty;
                string addIn = string.Empty;

                //to get addTo from context
                addIn = safeValue("addTo","");

                string realmId = CommonBizObjects.Instance.GetRealmId();
                string guid = CommonBizObjects.Instance.GetCompanyFileGuid();

                // The suffix is built once and reused; for addTo "bill", realm "123" and guid "g"
                // it is "?addTo=bill&realmId=123&guid=g".
                string requestSuffix = AppendStringHelper("?addTo=", addIn) + AppendStringHelper("&realmId=", realmId) + AppendStringHelper("&guid=", guid);

                ConfigHelper.GetValueFromINI("ADPlugin", "E2EEnabled", out isE2EAddDocsEnabled);
                ConfigHelper.GetValueFromINI("ADPluginBuild", "BuildDetail", out E2EAddDocsBuildDetail);

                // Only the exact string "1" turns on the E2E host; any other value, such as
                // "true", falls through to the normal path. The E2E branch returns at once, so the
                // ADD_DOCS config override never applies to it.
                if (!string.IsNullOrEmpty(isE2EAddDocsEnabled) && isE2EAddDocsEnabled.Equals("1"))
                {
                    if (!string.IsNullOrEmpty(E2EAddDocsBuildDetail))
                    {
                        // With a build detail the plugin parameter leads the query, so the suffix
                        // is rebuilt here starting with "&addTo=" instead of reusing
                        // requestSuffix.
                        sAddDocsPluginURL = "https://receipt-capture-e2e.example/app/receipt-capture-ui/adddocs" +
                            AppendStringHelper("?plugin.receipt-capture-ui=", E2EAddDocsBuildDetail) + AppendStringHelper("&addTo=", addIn) 
                            + AppendStringHelper("&realmId=", realmId) + AppendStringHelper("&guid=", guid);
                    }
                    else
                    {
                        sAddDocsPluginURL = "https://receipt-capture-e2e.example/app/receipt-capture-ui/adddocs" + requestSuffix;
                    }

                    return sAddDocsPluginURL;
                }

                // The suffix is appended before the config lookup, so if that lookup throws, the
                // catch returns the default base already carrying the suffix.
                sAddDocsPluginURL += requestSuffix;

                // A non-empty entry replaces only the base; the same suffix is kept.
                string Url = ConfigEngine.Instance.GetValue("ADD_DOCS", "ADD_DOCS_PLUGIN_URL");
                if (!string.IsNullOrEmpty(Url))
                {
                    sAddDocsPluginURL = Url + requestSuffix;
                }

            }
            catch (Exception ex)
            {
                // just return original
                TraceMessage.Error("AddDocs::GetAddDocsPluginURL, some problem occured, will return default url!! Exception:" + ex.Message);
            }

            return sAddDocsPluginURL;
        }


        private string contextStr = "";
        /// <summary>
        /// The setter stores the raw string first and then parses it. If parsing throws, contextStr
        /// holds the new text while jsonContext keeps whatever it held before.
        /// </summary>
        public string Context
        {
            get
            {
                return contextStr;
            }
            set
            {
                contextStr = value;
                try
                {
                    jsonContext = JsonConvert.DeserializeObject(value);
                }
                
                catch (Exception ex)
                {
                    TraceMessage.Error("AddDocsPlugin::Context - Error in deserializing json object with Exception:" + ex.Message);
                }
            }
        }

        private dynamic jsonContext = null;

        /// <summary>
        /// Falls back to defaultValue when the context was never parsed (indexing null throws and
        /// is caught), when the key is absent, or when the value is empty.
        /// </summary>
        private string safeValue(string key, string defaultValue)
        {
            try
            {
                dynamic sValue = Convert.ToString(jsonContext[key]);
                if (!string.IsNullOrEmpty(sValue))
                    return sValue;
            }
            catch (Exception ex)
            {
                // just return original
                TraceMessage.Error("AddDocsPlugin::safeValue - Error in deserializing json object with Exception:" + ex.Message);
            }

            return defaultValue;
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
        /// Only a numeric entry equal to 0 disables downloads. "2" keeps "True", and text such as
        /// "no" makes Convert.ToInt32 throw, which is logged and also leaves "True".
        /// </summary>
        private string IsDownloadHandlerEnabled()
        {
            string IsDlHandlerEnabled = "True"; // by default, Download Handler is Enabled

            try
            {
                string downloadConfigEntry = ConfigEngine.Instance.GetValue("ADD_DOCS", "DOWNLOAD_HANDLER_ENABLED");
                if (!string.IsNullOrEmpty(downloadConfigEntry))
                {
                    if (Convert.ToInt32(downloadConfigEntry) == 0)
                        IsDlHandlerEnabled = "False"; // if 'value' is 0, Download handler is disabled, else enabled
                }
            }
            catch (Exception ex)
            {
                // just return original
                TraceMessage.Error("AddDocs::IsDownloadHandlerEnabled, some problem occured, will returning default IsDownloadHandlerEnabled Exception:" + ex.Message);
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
        /// A non-empty HAP_ID entry in ADD_DOCS replaces the built-in id, which matches the one in
        /// the attribute.
        /// </summary>
        private string GetHapId()
        {
            string sHapId = "article000731";

            try
            {
                string Id = ConfigEngine.Instance.GetValue("ADD_DOCS", "HAP_ID");
                if (!string.IsNullOrEmpty(Id))
                {
                    sHapId = Id;
                }
            }
            catch (Exception ex)
            {
                // just return original
                TraceMessage.Error("AddDocs::GetHapId, some problem occured, will returning default HapId Exception:" + ex.Message);
            }

            return sHapId;
        }

        #endregion
    }
}
