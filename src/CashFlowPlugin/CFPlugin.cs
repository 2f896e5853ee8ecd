/*
 * Hosts a web page in an app shell window and builds its launch address and help id from the
 * company file and configuration. A caller sets Context to a JSON string, and Url then reads that
 * JSON's "context" member. Url adds the realm id, company file guid and escaped context as query
 * parameters to a base address. The base address is taken from the environment first, then from
 * DCE configuration, then from the built-in address. HapId falls back from configuration to a
 * default in the same way, and failures are traced and replaced by defaults instead of thrown.
 */
using System;
using ManagedCommon.Utils.Tracing;
using Newtonsoft.Json;
using ManagedCommon.QBEnvironment;
using QuickBooks.AppShell.Plugins.Common;
using ManagedConfigEngine;

namespace QuickBooks.AppShell.Plugins.CashFlowPlugin
{
    [AppShellPlugin("CFPlugin", "https://plugin-host.example/cash-plugin/index", "MDI", "QBDT_OII", AuthRealmRequired = "true", AuthMMACARoleCheckRequired = "true",
    WindowTitle = "Cash Flow Hub", Width = "1024", Height = "768", MinWidth = "1024", MinHeight = "768", BringMDIWindowToTop = "true", IsWindowResizable = "True", HapId = "article000750")]
    class CFPlugin
    {
        private String contextStr = "";
        private dynamic jsonContext;

        public String Context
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
                    // If parsing fails, jsonContext keeps its previous value (null at first),
                    // while contextStr still holds the raw text.
                    jsonContext = JsonConvert.DeserializeObject(value);
                }
                catch (Exception ex)
                {
                    TraceMessage.Error("CashFlowHub::Context - Error in deserializing json object with Exception:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns defaultValue when no context was parsed, the key is absent or empty, or indexing
        /// throws.
        /// </summary>
        string safeValue(string key, String defaultValue)
        {
            try
            {
                var retval = Convert.ToString(jsonContext[key]);
                if (!String.IsNullOrEmpty(retval))
                {
                    return retval;
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("CashFlowHub::safeValue - Error in deserializing json object with Exception:" + ex.Message);
            }

            return defaultValue;
        }

        public string Url
        {
            get
            {
                return GetCFPluginURL();
            }
        }

        private string GetCFPluginURL()
        {
            // Declared outside the try so the fallback return can still append any parameters
            // built before a failure.
            String urlParams = String.Empty;
            try
            {
                String url = "https://plugin-host.example/cash-plugin/index";

                String realmId = CommonBizObjects.Instance.GetRealmId();
                String fileGuid = CommonBizObjects.Instance.GetCompanyFileGuid();
                String context = safeValue("context", "");

                // Example: realm 123, guid abc and context "a b" give
                // ?realmId=123&guid=abc&context=a%20b. Only the context is escaped.
                urlParams = "?realmId=" + realmId
                                + "&guid=" + fileGuid
                                + "&context=" + Uri.EscapeDataString(context);
                QBEnvironment qbEnv;
                String cfPluginUrl = String.Empty;
                qbEnv = QBEnvironment.CreateQBEnvironment();
                if (qbEnv != null)
                {
                    cfPluginUrl = qbEnv.ReadBaseURLForKey(CFConsts.CFH_CLOUD_ERVICE_ENDPOINT);
                    if (!String.IsNullOrEmpty(cfPluginUrl))
                    {
                        url = cfPluginUrl;
                    }
                }

                // DCE configuration is read only when the environment supplied no address.
                if (string.IsNullOrEmpty(cfPluginUrl))
                {
                    cfPluginUrl = ConfigHelper.GetValueFromDCE(CFConsts.DCEBaseKey, CFConsts.DCEURLKey);
                    if (!String.IsNullOrEmpty(cfPluginUrl))
                    {
                        url = cfPluginUrl;
                    }
                }

                url += urlParams;

                return url;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("CashFlowHub::GetCFPluginURL, some problem occured, will return default url!! Exception:" + ex.Message);
            }


            // If the failure came before urlParams was built, this is the bare default address.
            return "https://plugin-host.example/cash-plugin/index" + urlParams;
        }

        public string HapId
        {
            get
            {
                return GetHapId();
            }
        }
        private string GetHapId()
        {
            // A configured value replaces this default only when it is non-empty.
            String hapId = CFDefaults.HAP_ID;
            try
            {
                string valueFromDce = ConfigEngine.Instance.GetValue(CFConsts.DCEBaseKey, CFConsts.DCEHAPIDKey);
                if (!string.IsNullOrEmpty(valueFromDce))
                {
                    hapId = valueFromDce;
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("CashFlowHub::GetHapId, some problem occured, will returning default HapId Exception:" + ex.Message);
            }

            return hapId;
        }

    }
}
