/*
 * Describes the payroll money-movement window, whose settings depend on whether the ACE variable
 * Payroll.Assisted equals "1". Each getter asks configuration again through
 * PayrollPluginConfigHelper.GetDCEValue, with fallbacks mostly matching the attribute, and the
 * assisted check reruns on every read. Context is appended to the address and is also searched for
 * showPayrollConfirmationPreROA=true, which changes the plugin id and the RFA point of need in the
 * assisted case. The callback class stores the browser instance id in a static field and ignores
 * all other events.
 */
using System;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using BrowserCore.Interfaces;
using ROAHelper;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    [AppShellPlugin("PayrollMoneyMovementV2Plugin"
                , "https://payroll-app.example/app/qbdt-payroll-tron/onboard"
                , "Modal"
                , "QBDT_OII"
                , WindowTitle = "QuickBooks Payroll"
                , Height = "800"
                , Width = "1000"
                , MinHeight = "400"
                , MinWidth = "400"
                , BringMDIWindowToTop = "False"
                , IsWindowResizable = "True"
                , CalloutControlId = "14352"
                , HapId = "article000008"
                , RFAPointOfNeed = "PayrollACTDD"
                , RFAPreRoaUrl = "https://downloads.example/oii/RFA/RFAPreROA.html"
                , RFAOfferingRoles = "Payroll_Manager"
                , RFAUrl = ""
                , RFAShowEducationPopUp = "False"
                , RFABusinessRoles = "CA"
                , RFAShowRFA = "True"
                , PreRoaUrl = "https://downloads.example/OIIRealm/PreROAV2.html"
    )]


    class PayrollMoneyMovementV2Plugin
    {
        /// <summary>
        /// Created with the plugin and queried by IsAssisted on each call.
        /// </summary>
        ProxyToQb proxyToQB = new ProxyToQb();

        private bool IsAssisted()
        {
            // Compares exactly with "1"; any other value, such as "0" or "true", counts as not
            // assisted.
            return proxyToQB.GetACEVariableValue("Payroll.Assisted").Equals("1");
        }
        public string PluginId
        {
            get
            {
                // Example: not assisted gives PayrollMoneyMovementV2Plugin, and assisted gives
                // PayrollMoneyMovementV2PluginAssisted. Assisted with the flag in Context gives
                // PayrollMoneyMovementV2PluginAssistedSAA. Context is read only on the assisted
                // path, so a null Context throws only there.
                string pluginId = "PayrollMoneyMovementV2Plugin";
                if (IsAssisted())
                {
                    pluginId += "Assisted";
                    if (Context.Length > 0)
                    {
                        if (Context.Contains("showPayrollConfirmationPreROA=true")) pluginId += "SAA";
                    }
                }
                return pluginId;
            }
        }
        /// <summary>
        /// Raw text that Url appends and that PluginId and RFAPointOfNeed search; those getters
        /// read its Length, so it must be non-null before they run.
        /// </summary>
        public string Context { set; get; }

        public string PreRoaUrl
        {
            get
            {
                // Both branches read PreROAURL with the same fallback, so the result does not vary
                // with the assisted setting.
                string strUrl = string.Empty;
                if (IsAssisted())
                {
                    strUrl = PayrollPluginConfigHelper.GetDCEValue("PreROAURL", "https://downloads.example/OIIRealm/PreROAV2.html");
                }
                else
                {
                    strUrl = PayrollPluginConfigHelper.GetDCEValue("PreROAURL", "https://downloads.example/OIIRealm/PreROAV2.html");
                }
                return strUrl;
            }
        }

        public string RFAOfferingRoles
        {
            get
            {
                return PayrollPluginConfigHelper.GetDCEValue("RfaOfferingRoles", "Payroll_Manager");
            }
        }

        public string RFABusinessRoles
        {
            get
            {
                return PayrollPluginConfigHelper.GetDCEValue("RfaBusinessRoles", "CA");
            }
        }
        public string RFAPreRoaUrl
        {
            get
            {
                string url = string.Empty;
                if (IsAssisted())
                {
                    // As with PreRoaUrl, both branches use the same key and fallback.
                    url = PayrollPluginConfigHelper.GetDCEValue("RfaPreROAURL", "https://downloads.example/oii/RFA/RFAPreROA.html");
                }
                else
                {
                    url = PayrollPluginConfigHelper.GetDCEValue("RfaPreROAURL", "https://downloads.example/oii/RFA/RFAPreROA.html");
                }
                return url;
            }
        }
        public string RFAUrl
        {
            get
            {
                // The empty fallback means there is no RFA address unless configuration supplies
                // one.
                return PayrollPluginConfigHelper.GetDCEValue("RfaURL", "");
            }
        }
        public string Url
        {
            get
            {
                // Example: with the URL value missing and a Context of "?src=menu", the result is
                // the fallback address followed directly by "?src=menu".
                string onboardURL = PayrollPluginConfigHelper.GetDCEValue("URL", "https://payroll-app.example/app/qbdt-payroll-tron/onboard");
                if (Context.Length > 0)
                {
                    onboardURL += Context;
                }
                return onboardURL;            
            }
        }
        public string WindowTitle
        {
            get
            {
                String title = string.Empty;
                if (IsAssisted())
                {
                    // Both cases read the same WindowTitle key and differ only in the fallback, so
                    // a configured title overrides both.
                    title = PayrollPluginConfigHelper.GetDCEValue("WindowTitle", "Assisted Payroll");
                }
                else
                {
                    title = PayrollPluginConfigHelper.GetDCEValue("WindowTitle", "QuickBooks Payroll");
                }
                return title;
            }
        }
        public String Width
        {
            get
            {
                // This getter and the ones below fall back to the same numbers and flag as the
                // attribute.
                return PayrollPluginConfigHelper.GetDCEValue("WindowWidth", "1000");
            }
        }
        public String Height
        {
            get
            {
                return PayrollPluginConfigHelper.GetDCEValue("WindowHeight", "800");
            }
        }
        public String MinHeight
        {
            get
            {
                return PayrollPluginConfigHelper.GetDCEValue("WindowMinHeight", "400");
            }
        }
        public String MinWidth
        {
            get
            {
                return PayrollPluginConfigHelper.GetDCEValue("WindowMinWidth", "400");
            }
        }
        public string RFAShowRFA
        {
            get
            {
                return PayrollPluginConfigHelper.GetDCEValue("RfaShowRFA", "True");
            }
        }
        public string RFAPointOfNeed
        {
            get
            {
                // Example: not assisted gives PayrollACTDD regardless of Context. Assisted gives
                // PayrollACTAssisted, or PayrollACTAssistedSAA when Context contains the flag; an
                // empty Context takes the plain assisted value.
                string pointOfNeed = "PayrollACTDD";
                if (IsAssisted())
                {
                    if (Context.Length > 0)
                    {
                        if (Context.Contains("showPayrollConfirmationPreROA=true")) pointOfNeed = "PayrollACTAssistedSAA";
                        else pointOfNeed = "PayrollACTAssisted";
                    }
                    else pointOfNeed = "PayrollACTAssisted";
                 }
                return pointOfNeed;
            }
        }
    }

    [AppShellCallback("PayrollMoneyMovementV2Plugin")]
    class PayrollPluginCallback : IBrowserCallback
    {
        /// <summary>
        /// Every download is refused, with a null download handler.
        /// </summary>
        public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
            browserDownload = null;
            return false;
        }

      
        //implementing IBrowserCallback
        public static String browserInstanceId = String.Empty;

        /// <summary>
        /// Overwrites the static id shared by all callback instances, so the latest browser context
        /// wins; the id starts as an empty string.
        /// </summary>
        public void onBrowserContextCreated(string bIId)
        {
            browserInstanceId = bIId;
        }
 
        public void onPageLoaded()
        {
        }

        public bool onBeforeNavigate(string url, ref string redirected)
        {
            return false;
        }

        public void onPageLoadError(string error, string url)
        {
        }

        public void onPageLoading()
        {
        }

        public void onBrowserTitleChanged(ref string browserTitle)
        {
        }

        public void onClose()
        {
        }

        public void onPagePopUp(string url, bool isModalWindow)
        {
        }

        public void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow)
        {
        }

        public void SetConfiguration(System.Dynamic.ExpandoObject _eo)
        {
            ;
        }

        public System.Dynamic.ExpandoObject GetConfiguration()
        {
            return null;
        }
    }
}
