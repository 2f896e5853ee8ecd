/*
 * Describes a resizable window through its attribute and answers the host's questions about
 * authentication, starting URL and window type. The host's JSON Context string is parsed once when
 * it is set, and SafeValue reads keys from the parsed result. Auth reads HYDRATION, Url reads URL,
 * and WindowType reads ALLOWMOVE, each falling back to a default when the key or context is
 * missing. Without any context, Url builds the address from configuration and the environment,
 * then appends the license key.
 */
using Newtonsoft.Json;
using QuickBooks.AppShell.Plugins.Common;
using System;
using System.Web;
using ManagedCommon.Utils.Tracing;
using LeftNavigationPane.MyApplications.Model;
using ManagedCommon.QBEnvironment;
using DataSyncUtils;

namespace QuickBooks.AppShell.Plugins.CampsHelpMenu
{
    [AppShellPlugin("CampsHelpMenuPlugin", null, "MDI", "none", WindowTitle = "Your QuickBooks Account", Width = "1500", Height = "720", MinWidth = "1500", MinHeight = "720", BringMDIWindowToTop = "false", AuthRealmRequired = "false", IsWindowResizable = "true", HapId = "article000000")]
    class CampsHelpMenuPlugin
    {

        /// <summary>
        /// Keeps the raw string exactly as assigned, even when parsing it fails.
        /// </summary>
        private string _contextStr = string.Empty;
        /// <summary>
        /// Holds the dynamic object returned by DeserializeObject. It stays null until a non-empty
        /// context parses, and a later failed parse leaves the previous value in place.
        /// </summary>
        private dynamic _jsonContext;

        private const string CAMPS = "CAMPS";
        private const string LICENSEKEY = "LK";
        private const string CAMPS_CEF_BROWSER = "CampsCefBrowser";
        private const string CAMPS_V2_HYDRATION_ENABLED = "V2HydrationEnabled";
        private const string CAMPS_URL = "CAMPS_URL";

        public string Context
        {
            get
            {
                return _contextStr;
            }

            set
            {
                _contextStr = value;
                try
                {
                    // Null or empty input skips parsing, so the earlier parsed context, if any, is
                    // kept.
                    if (!String.IsNullOrEmpty(value))
                    {
                        _jsonContext = JsonConvert.DeserializeObject(value);
                    }
                }
                catch (Exception ex)
                {
                    TraceMessage.Error("Error in DeserializeObject in CampsHelpMenuPlugin " + ex.ToString());
                }
            }
        }

        private String SafeValue(string key, String defaultValue)
        {
            try
            {
                if (this._jsonContext != null)
                {
                    // Indexing the parsed JSON by a missing key yields null, and the default is
                    // used. A value that cannot be returned as a string, or JSON that is not an
                    // object, throws and is caught, and the default is returned too.
                    return this._jsonContext[key] ?? defaultValue;
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in retrieving jsonContext value in CampsHelpMenuPlugin " + ex.ToString());
            }

            return defaultValue;
        }

        public string Auth
        {
            get
            {
                // Only the exact text "false" (any case) turns hydration off; a missing key is
                // treated as "true". For example, launchUrl with isHydrationRequired=false yields
                // "none" here.
                if (SafeValue("HYDRATION", "true").Equals("false", StringComparison.InvariantCultureIgnoreCase))
                {
                    return "none";
                }
                if (IsCAMPsV2HydrationEnabled())
                {
                    return "QBDT_OII";
                }
                return "none";
            }
        }

        public string Url
        {
            get
            {
                if (this._jsonContext != null)
                {
                    // When a context was parsed but has no URL key, the fixed default address is
                    // used rather than the configured one from GetCampsServiceURL.
                    return SafeValue("URL", "https://account-portal.example/app/index.html");
                }

                return GetCampsServiceURL();
            }
        }
        /// <summary>
        /// The last non-empty source wins: the hard-coded address, then the DCE value, then the
        /// environment's ESTORE_MYACCOUNT base URL. Dashes are stripped from the license key, so
        /// "1234-5678" becomes LK=12345678. Setting builder.Query replaces any query string the
        /// chosen URL already had.
        /// </summary>
        public static string GetCampsServiceURL()
        {
            String url = "https://account-portal.example/app/index.html";
            try
            {
                var userIdInfo = string.Format("UserId={0}", QIMWrapper.GetUserAuthID());
                ConfigHelper.LogMessage("CAMPS workflow triggered " + userIdInfo);

                string baseUrl = ConfigHelper.GetValueFromDCE(CAMPS_CEF_BROWSER, CAMPS_URL);
                if (!string.IsNullOrEmpty(baseUrl))
                {
                    url = baseUrl;
                }

                QBEnvironment qbEnv;
                qbEnv = QBEnvironment.CreateQBEnvironment();
                if (qbEnv != null)
                {
                    var returningCampsUrl = qbEnv.ReadBaseURLForKey("ESTORE_MYACCOUNT");
                    if (!String.IsNullOrEmpty(returningCampsUrl))
                    {
                        url = returningCampsUrl;
                    }
                }

                string licenseKey = QBInformation.GetLicenseKey();
                if (!string.IsNullOrEmpty(licenseKey))
                {
                    licenseKey=licenseKey.Replace("-", "");
                }

                UriBuilder builder = new UriBuilder(url);
                var queryParams = HttpUtility.ParseQueryString(String.Empty);
                queryParams[LICENSEKEY] = licenseKey;
                builder.Query = queryParams.ToString();
                url = builder.Uri.ToString();
                return url;
            }
            catch (Exception ex)
            {
                // An exception returns whichever URL had been chosen so far, without the license
                // key appended.
                TraceMessage.Error("CAMPS Workflow Error: " + ex.ToString());
            }

            return url;
        }

        /// <summary>
        /// A non-empty INI value wins over DCE: "1" means true, and "0" or any other text means
        /// false, with DCE never consulted. DCE is read only when the INI value is empty and counts
        /// only an exact "1".
        /// </summary>
        private bool IsCAMPsV2HydrationEnabled()
        {
            bool retVal = false;
            string htmlHydration = string.Empty;
            ConfigHelper.GetValueFromINI(CAMPS_CEF_BROWSER, CAMPS_V2_HYDRATION_ENABLED, out htmlHydration);

            if (string.IsNullOrEmpty(htmlHydration))
            {
                retVal = ((ConfigHelper.GetValueFromDCE(CAMPS_CEF_BROWSER, CAMPS_V2_HYDRATION_ENABLED) == "1") ? true : false);
            }
            else
            {
                if ("1" == htmlHydration)
                {
                    retVal = true;
                }
                else if ("0" == htmlHydration)
                {
                    retVal = false;
                }
            }

            return retVal;
        }

        public String WindowType
        {
            get
            {
                // The default is "MDI", so a missing or unparsed ALLOWMOVE key keeps an MDI
                // window; only "false" (any case) makes the window modal.
                if (SafeValue("ALLOWMOVE", "MDI").Equals("false", StringComparison.InvariantCultureIgnoreCase))
                {
                    return "Modal";
                }
                return "MDI";
            }
        }
    }
}
