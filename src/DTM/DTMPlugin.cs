/*
 * Hosts the DTM migration page as a plugin window. The host sets Context to a JSON string, and the
 * properties then derive the window type, size, title, resizability and page URL from that JSON,
 * from DCE configuration and from fixed defaults. Context must be set first, because its setter
 * fills jsonContext and the three flow flags that the other getters branch on. Each getter checks
 * the pre-migration flow before the sandbox flow, so the pre-migration flow wins when both are
 * set. Reading Url builds the full URL, adds query parameters and an optional hydration step, then
 * stores the URL and the access point in DTMInstance's static fields.
 */
using ManagedCommon.QBEnvironment;
using ManagedCommon.Utils.Tracing;
using Newtonsoft.Json;
using QuickBooks.AppShell.Plugins.Common;
using QuickBooks.AppShell.Plugins.DTM;
using ROAHelper.Utils;
using System;
using System.Linq;

namespace QuickBooks.AppShell.Plugins.DTM
{
    [AppShellCallback("DTM")]
    [AppShellPlugin("DTM", "", "MODAL", "None",
        WindowTitle = "Export to FenriVex Online",
        MinWidth = "1200",
        MinHeight = "900",
        BringMDIWindowToTop = "true",
        IsWindowResizable = "false",
        Width = "1200",
        Height = "900",
        CalloutControlId = "", HapId = ""
    )]
    internal class DTMPlugin
    {
        /// <summary>
        /// Fallback base URL, used when neither the environment nor DCE provides one. It is also
        /// returned bare, without context parameters, whenever URL building throws.
        /// </summary>
        public const String appFabricDTMURL = "https://migration-portal.example/ui/migrate";
        private string contextStr = "";
        private bool isPreMigrationFlow = false;
        private bool isQBOAdvSandboxFlow = false;
        private bool isMdiOverride = false;
        /// <summary>
        /// Parsed form of contextStr. It stays null until a Context that parses is set, and until
        /// then safeValue returns its defaults.
        /// </summary>
        private dynamic jsonContext;

        public string Url
        {
            get
            {
                // Every read rebuilds the URL and overwrites the shared DTMInstance.URL, so that
                // field reflects the latest Context.
                DTMInstance.URL = GetDTMURL();
                return DTMInstance.URL;
            }
        }

        public string BringMDIWindowToTop
        {
            get
            {
                // Either flag gives an MDI window that is brought to the top; WindowType below
                // applies the same rule.
                if (isPreMigrationFlow)
                {
                    return "true";
                }
                else if (isMdiOverride)
                {
                    return "true";
                }

                return "false";

            }
        }
        public string WindowType
        {
            get
            {
                if (isPreMigrationFlow)
                {
                    return "MDI";
                }   
                else if (isMdiOverride)
                {
                    return "MDI";
                }

                return "MODAL";
            }
        }
        public string MinWidth
        {
            get
            {
                return GetMinWindowWidth();
            }
        }
        public string MinHeight
        {
            get
            {
                return GetMinWindowHeight();
            }
        }

        public string IsWindowResizable
        {
            get
            {
                return GetIsWindowResizable();
            }
        }

        public string Width
        {
            get
            {
                if (isPreMigrationFlow)
                {
                    return "1420";
                }
                else if(isQBOAdvSandboxFlow)
                {
                    return "1200";
                }
                // Outside the two fixed flows the width comes from the context's minWidth key
                // rather than from GetMinWindowWidth, so the DCE width does not apply here.
                return safeValue("minWidth", "1200");
            }
        }

        public string Height
        {
            get
            {
                if (isPreMigrationFlow)
                {
                    return "940";
                }
                else if (isQBOAdvSandboxFlow)
                {
                    return "800";
                }
                return "900";
            }
        }
        public string WindowTitle
        {
            get
            {
                if (isPreMigrationFlow)
                {
                    return "Explore FenriVex Online";
                }
                else if (isQBOAdvSandboxFlow)
                {
                    return "Explore FenriVex Online Advanced";
                }
                // A DCE value that is missing, empty or "false" in any case selects the "Start
                // your migration" default, and any other value selects the export title. A
                // non-empty windowTitle in the context overrides both defaults.
                string iesUpgradeTitleDisabled = ConfigHelper.GetValueFromDCE(DTMConsts.DCEBaseKey, DTMConsts.DCEIESUpgradeTitleDisabled);
                if (string.IsNullOrEmpty(iesUpgradeTitleDisabled) || iesUpgradeTitleDisabled.Equals("false", StringComparison.OrdinalIgnoreCase))
                {
                    return safeValue("windowTitle", "Start your migration");
                }
                return safeValue("windowTitle", "Export to FenriVex Online");
            }
        }
        public string Context
        {
            get
            {
                return contextStr;
            }
            set
            {
                // The raw string is kept even if parsing fails; in that case jsonContext and the
                // flags keep their earlier values, because the assignments below never run.
                contextStr = value;
                try
                {
                    jsonContext = JsonConvert.DeserializeObject(value);
                    // Flags match only the exact lower-case strings shown, so a value such as
                    // "True" or "QBOASandbox" leaves the flag false.
                    isPreMigrationFlow = safeValue("isPreMigrationFlow","") == "true" ? true : false;
                    isMdiOverride = safeValue("isMDI","") == "true" ? true : false;
                    isQBOAdvSandboxFlow = safeValue("accesspoint", "") == "qboasandbox" ? true : false;
                }
                catch (Exception e)
                {
                    TraceMessage.Error("DesktopMigration::Error - MethodName=setContext, Severe_Error=False, Error_Message=DTM.SetContext something went wrong deserialization of json object!! Exception:" + e.Message);
                }
            }
        }

        /// <summary>
        /// Returns the context value for key as a string. It returns defaultValue when the value is
        /// empty or missing, or when the lookup throws, for example because no context was parsed
        /// and jsonContext is null.
        /// </summary>
        private string safeValue(string key, string defaultValue)
        {
            try
            {
                if (!String.IsNullOrEmpty(Convert.ToString(jsonContext[key])))
                {
                    return Convert.ToString(jsonContext[key]);
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("DesktopMigration::Error - MethodName=safeValue, Severe_Error=False, Error_Message=DTM.SafeValue something went wrong returning safe value of json object!! Exception:" + e.Message);
            }
            return defaultValue;
        }

        public string GetIsWindowResizable()
        {
            try
            {
                // Resizable is "false" only in the pre-migration flow; every other case returns
                // "true".
                if (isPreMigrationFlow)
                {
                    return "false";
                }
                else if (isQBOAdvSandboxFlow)
                {
                    return "true";
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("DesktopMigration::Error - MethodName=GetIsWindowResizable, Severe_Error=False, Error_Message=DTM.GetIsWindowResizable something went wrong returning default value!! Exception:" + e.Message);
            }
            return "true";
        }


        public string GetMinWindowWidth()
        {
            try
            {
                if (isPreMigrationFlow)
                {
                    return "1420";
                }
                else if (isQBOAdvSandboxFlow)
                {
                    return "1200";
                }
                // A non-empty DCE width overrides the context width. With minWidth "1300" and a
                // DCE width of "1400" the result is "1400"; with no DCE value it is "1300"; with
                // neither it is "1200".
                string width = safeValue("minWidth", "1200");
                string hydrationWidth = ConfigHelper.GetValueFromDCE(DTMConsts.DCEBaseKey, DTMConsts.DCEWidthKey);
                return string.IsNullOrEmpty(hydrationWidth) ? width : hydrationWidth;
            }
            catch (Exception e)
            {
                TraceMessage.Error("DesktopMigration::Error - MethodName=GetMinWindowWidth, Severe_Error=False, Error_Message=DTM.GetMinWindowWidth something went wrong returning default value!! Exception:" + e.Message);
            }
            return "1200";
        }

        public string GetMinWindowHeight()
        {
            try
            {
                if (isPreMigrationFlow)
                {
                    return "940";
                }
                else if (isQBOAdvSandboxFlow)
                {
                    return "800";
                }
                // Unlike width, height ignores the context and uses only the DCE value or "900".
                string hydrationHeight = ConfigHelper.GetValueFromDCE(DTMConsts.DCEBaseKey, DTMConsts.DCEHeightKey);
                return string.IsNullOrEmpty(hydrationHeight) ? "900" : hydrationHeight;
            }
            catch (Exception e)
            {
                TraceMessage.Error("DesktopMigration::Error - MethodName=GetMinWindowHeight, Severe_Error=False, Error_Message=DTM.GetMinWindowHeight something went wrong returning default value!! Exception:" + e.Message);
            }
            return "900";
        }

        public string GetDTMURL()
        {
            try
            {
                // Base URL precedence is the environment's endpoint key, then a DCE URL (read from
                // the R4ADV keys in the sandbox flow and the DTM keys otherwise), then the
                // constant.
                String dtmUrl = appFabricDTMURL;
                QBEnvironment qbEnv = QBEnvironment.CreateQBEnvironment();
                String envDTMURLKey = string.Empty;
                if (qbEnv != null)
                {
                    envDTMURLKey = qbEnv.ReadBaseURLForKey(DTMConsts.DTMCloudServiceEndPointKey);
                    if (!string.IsNullOrEmpty(envDTMURLKey))
                        dtmUrl = envDTMURLKey;
                }
                if(string.IsNullOrEmpty(envDTMURLKey) && isQBOAdvSandboxFlow)
                {
                    string dceDTMURLKey = ConfigHelper.GetValueFromDCE(R4ADVConsts.DCEBaseKey, R4ADVConsts.DCEURLKey);
                    if (!string.IsNullOrEmpty(dceDTMURLKey))
                        dtmUrl = dceDTMURLKey;
                }
                else if (string.IsNullOrEmpty(envDTMURLKey))
                {
                    string dceDTMURLKey = ConfigHelper.GetValueFromDCE(DTMConsts.DCEBaseKey, DTMConsts.DCEURLKey);
                    if (!string.IsNullOrEmpty(dceDTMURLKey))
                        dtmUrl = dceDTMURLKey;
                }
                // 3.Pass Context Params
                string accessPoint, dtSessionId, defaultTab, bmCyclicExpId;
                String contextString = string.Empty;
                accessPoint = string.Empty; dtSessionId = string.Empty;  defaultTab = string.Empty;  bmCyclicExpId = string.Empty;
                // Also published to DTMInstance.AccessPoint on each build, before hydration runs.
                accessPoint = safeValue("accesspoint", "");
                DTMInstance.AccessPoint = accessPoint;
                dtSessionId = safeValue("dtsessionid", "");
                defaultTab = safeValue("defaultTab", "");
                bmCyclicExpId = safeValue("bmcyclicexpid", "");
                // accesspoint and dtsessionid are always sent, even when empty, while
                // defaultPluginTab and bmcyclicexpid are sent only when present. For example, base
                // B with accesspoint "a", dtsessionid "s" and defaultTab "t" gives
                // "B?accesspoint=a&dtsessionid=s&defaultPluginTab=t".
                contextString = "accesspoint=" + accessPoint + "&dtsessionid=" + dtSessionId;
                if (defaultTab != "")
                {
                    contextString = contextString + "&defaultPluginTab=" + defaultTab;
                }
                if (bmCyclicExpId != "")
                {
                    contextString = contextString + "&bmcyclicexpid=" + bmCyclicExpId;
                }
                // "&" is used when the base already carries a query string, so the parameters
                // extend that query instead of starting a second one.
                if (dtmUrl.Contains(@"?"))
                {
                    contextString = "&" + contextString;
                }
                else { contextString = "?" + contextString; }
                dtmUrl = dtmUrl + contextString;
                string hydrationHeaderOnOff = ConfigHelper.GetValueFromDCE(DTMConsts.DCEBaseKey, DTMConsts.DCEHydrationKey);
                // Hydration is on when the DCE flag is missing, empty or exactly "true". This
                // comparison is case-sensitive, unlike the other DCE flags here.
                if (String.IsNullOrEmpty(hydrationHeaderOnOff) || hydrationHeaderOnOff == "true")
                {
                	// skip hydration for IES access point
                    bool skipHydration = false;
                    string skipHydrationForIESUpgrade = ConfigHelper.GetValueFromDCE(DTMConsts.DCEBaseKey, DTMConsts.DCESkipHydrationForIESUpgradeKey);
                    if (string.IsNullOrEmpty(skipHydrationForIESUpgrade) || skipHydrationForIESUpgrade.Equals("true", StringComparison.OrdinalIgnoreCase))
                    {
                        // The skip test needs a non-empty access point, so a bmcyclicexpid
                        // starting with "ies" still hydrates when accesspoint is empty. Both
                        // prefixes are listed because "sandboxIes" does not start with "ies".
                        if (!String.IsNullOrEmpty(accessPoint))
                        {
                            bool isIES = accessPoint.StartsWith("IESUpgrade", StringComparison.OrdinalIgnoreCase);
                            bool isBMCyclic = !String.IsNullOrEmpty(bmCyclicExpId)
                                && (bmCyclicExpId.StartsWith("ies", StringComparison.OrdinalIgnoreCase)
                                || bmCyclicExpId.StartsWith("sandboxIes", StringComparison.OrdinalIgnoreCase));
                            if (isIES || isBMCyclic)
                            {
                                skipHydration = true;
                                TraceMessage.Info("DesktopMigration::Info - MethodName=GetDTMURL, Message=Skipping hydration URL for IESUpgrade access point");
                            }
                        }
                    }

                    if(!skipHydration)
                    {
                        ROAHelper.Model.IUSOptions Options = new ROAHelper.Model.IUSOptions(LeftNavigationPane.MyApplications.Model.QIMWrapper.GetSignedInUserName());
                        // Without an OAuth2 header for the signed-in user, the URL is returned
                        // unhydrated.
                        if (IUSHelper.GetOAuth2Header(Options) != null)
                        {
                            // The sandbox flow requests the hydration URL without a realm id;
                            // other flows pass the realm id from QIMWrapper.
                            if (isQBOAdvSandboxFlow)
                            {
                                dtmUrl = IUSHelper.GetHydrationURLWithUnscopedTicket(Options, dtmUrl);
                            }
                            else
                            {
                                dtmUrl = IUSHelper.GetHydrationURLWithUnscopedTicket(Options, dtmUrl,
                                       LeftNavigationPane.MyApplications.Model.QIMWrapper.GetRealmId());
                            }
                        }
                    }
                    
                }
				
                return dtmUrl;

            }
            catch (Exception e)
            {
                // Any failure discards the partial work; the bare constant below is returned,
                // without context parameters.
                TraceMessage.Error("DesktopMigration::Error - MethodName=GetDTMURL, Severe_Error=False, Error_Message=DTM::GetDTMURL some problem occured will return base url!! Exception:" + e.Message);
            }
            return appFabricDTMURL;
        }
    }
}
