/*
 * Builds the URL for the pre-migration checklist window from a JSON context set by the host, while
 * the window settings stay fixed in the attribute. Context must be set before Url is read, since
 * safeValue reads from the parsed context. The base URL comes from the environment endpoint key,
 * then the DTM DCE URL, then the constant, and context values are appended as query parameters.
 * There is no hydration step or sandbox branch, and the shared DTMInstance fields are not written.
 */
using ManagedCommon.QBEnvironment;
using ManagedCommon.Utils.Tracing;
using Newtonsoft.Json;
using QuickBooks.AppShell.Plugins.Common;
using System;

namespace QuickBooks.AppShell.Plugins.DTM
{
    [AppShellPlugin("DTMPreMigrationChecklist", "", "MDI", "None",
        WindowTitle = "Checklist of things to do",
        MinWidth = "792",
        MinHeight = "664",
        BringMDIWindowToTop = "true",
        IsWindowResizable = "false",
        Width = "792",
        Height = "664",
        CalloutControlId = "",
        HapId = ""
    )]
    internal class DTMPreMigrationChecklist
    {
        public const String appFabricDTMURL = "https://migration-portal.example/ui/migrate" ;
        private string contextStr = "";
        private bool isPreMigrationFlow;
        private dynamic jsonContext;

        public string Url
        {
            get
            {
                return GetDTMPreMigrationURL();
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
                // The raw string is stored even when parsing throws; in that case jsonContext
                // keeps its previous value.
                contextStr = value;
                try {
                    jsonContext = JsonConvert.DeserializeObject(value);
                    isPreMigrationFlow = safeValue("isPreMigrationFlow", "") == "true" ? true : false;
                } catch (Exception e) {
                    TraceMessage.Error("PreMigration::Error - MethodName=setContext, Severe_Error=False, Error_Message=DTM.SetContext something went wrong deserialization of json object!! Exception:" + e.Message);
                }
            }
        }

        /// <summary>
        /// Returns the context value for key, or defaultValue when the value is empty or missing,
        /// or when the lookup throws, such as while jsonContext is still null.
        /// </summary>
        private string safeValue(string key, string defaultValue) {
            try
            {
                if (!String.IsNullOrEmpty(Convert.ToString(jsonContext[key]))) {
                    return Convert.ToString(jsonContext[key]);
                }
            } catch (Exception e) {
                TraceMessage.Error("PreMigration::Error - MethodName=safeValue, Severe_Error=False, Error_Message=DTM.SafeValue something went wrong returning safe value of json object!! Exception:" + e.Message);
            }
            return defaultValue;
        }

        public string GetDTMPreMigrationURL()
        {
            try 
            {
                String dtmUrl = appFabricDTMURL;
                QBEnvironment qbEnv = QBEnvironment.CreateQBEnvironment();
                String envDTMURLKey = string.Empty;
                if (qbEnv != null)
                {
                    envDTMURLKey = qbEnv.ReadBaseURLForKey(DTMConsts.DTMCloudServiceEndPointKey);
                    if (!string.IsNullOrEmpty(envDTMURLKey))
                        dtmUrl = envDTMURLKey;
                }
                if (string.IsNullOrEmpty(envDTMURLKey))
                {
                    string dceDTMURLKey = ConfigHelper.GetValueFromDCE(DTMConsts.DCEBaseKey, DTMConsts.DCEURLKey);
                    if (!string.IsNullOrEmpty(dceDTMURLKey))
                        dtmUrl = dceDTMURLKey;
                }
                // 3.Pass Context Params
                string accessPoint, dtSessionId, comingFrom;
                String contextString = string.Empty;
                accessPoint = string.Empty; dtSessionId = string.Empty; comingFrom = string.Empty;
                accessPoint = safeValue("accesspoint", "");
                dtSessionId = safeValue("dtsessionid", "");
                comingFrom = safeValue("comingFrom", "");
				// All three parameters are always sent, even when empty. With base B (no "?") and
				// accesspoint "a", comingFrom "c" and dtsessionid "s", the result is
				// "B?accesspoint=a&comingFrom=c&dtsessionid=s".
				contextString = "accesspoint=" + accessPoint + "&comingFrom=" + comingFrom + "&dtsessionid=" + dtSessionId;
                //add context with url params
                if (dtmUrl.Contains(@"?")) {
                    contextString = "&" + contextString;
                } else {
                    contextString = "?" + contextString;
                }
                dtmUrl = dtmUrl+contextString;

                return dtmUrl;

            } catch (Exception e) 
            {
                // On any exception the bare constant base URL is returned, without context
                // parameters.
                TraceMessage.Error("PreMigration::Error - MethodName=GetDTMPreMigrationURL, Severe_Error=False, Error_Message=DTM::GetDTMPreMigrationURL some problem occured will return base url!! Exception:" + e.Message);
            }
            return appFabricDTMURL;
        }
    }
}
