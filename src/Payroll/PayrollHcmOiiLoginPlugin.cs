/*
 * Builds the launch address and window settings for a plugin that opens an OAuth authorization
 * request in an MDI window. Every property reads a key from the PayrollHcmOiiLoginPlugin config
 * section through HcmPayrollPluginConfigHelper, whose defaults repeat the values given in the
 * class attribute. Url either returns a configured redirection page or assembles the request from
 * config keys, a status variable read through ProxyToQb, a fresh state value and the realm ID.
 * Each property read goes back to configuration, so nothing is cached between calls.
 */
using BrowserCore.Interfaces;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using QuickBooks.AppShell.Plugins.Common;
using Newtonsoft.Json;
using System;
using System.Text;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    public static class HcmPayrollPluginConfigHelper
    {
        /// <summary>
        /// Null, empty and failed reads all return defaultValue. The exception is only traced, so a
        /// failing config store falls back to the built-in defaults.
        /// </summary>
        public static string GetINIDCEValue(string section, string defaultValue)
        {
            try
            {
                string value = ConfigHelper.GetConfigValue("PayrollHcmOiiLoginPlugin", section);
                return String.IsNullOrEmpty(value) ? defaultValue : value;
            }
            catch (Exception e)
            {
                TraceMessage.Error("PayrollHcmOiiLoginPlugin: Error while GetValueFromDCE for " + section + ": " + e.Message);
            }
            return defaultValue;
        }
    }

    [AppShellPlugin("PayrollHcmOiiLoginPlugin", "https://appcenter.example/app/connect/oauth2",
        "MDI", "QBDT_OII",
        WindowTitle = "QuickBooks Payroll",
        Width = "1000",
        Height = "800",
        MinHeight = "400",
        MinWidth = "500",
        BringMDIWindowToTop = "True",
        IsWindowResizable = "True",
        CalloutControlId = "14352",
        HapId = "article000008",
        EnableFileDownload = "True",
        EnableBrowserExperience = "True",
        RFAPointOfNeed = "PayrollHcmGuidelineLaunch",
         RFAPreRoaUrl = "https://http-download.example/oii/RFA/RFAPreROA.html",
         RFAOfferingRoles = "Payroll_Manager",
         RFAUrl = "",
         RFAShowEducationPopUp = "False",
         RFABusinessRoles = "CA",
         RFAShowRFA ="True",
        PreRoaUrl = "https://http-download.example/OIIRealm/PreROAV2.html")]
    internal class PayrollHcmOiiLoginPlugin
    {
        public string RFAShowEducationPopUp
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("RFAShowEducationPopUp", "False");
            }
        }

        public string EnableBrowserExperience
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("EnableBrowserExperience", "True");
            }
        }

        public string EnableFileDownload
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("EnableFileDownload", "True");
            }
        }

        public string IsWindowResizable
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("IsWindowResizable", "True");
            }
        }

        public string BringMDIWindowToTop
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("BringMdiWindowToTop", "True");
            }
        }

        public string Auth
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("Auth", "QBDT_OII");
            }
        }

        public string PreRoaUrl
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("PreROAURL", "https://http-download.example/OIIRealm/PreROAV2.html");
            }
        }

        public string RFAOfferingRoles
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("RfaOfferingRoles", "Payroll_Manager");
            }
        }

        public string RFABusinessRoles
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("RfaBusinessRoles", "CA");
            }
        }

        public string RFAPreRoaUrl
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("RfaPreROAURL", "https://http-download.example/oii/RFA/RFAPreROA.html");
            }
        }

        public string RFAUrl
        {
            get
            {
                // An unset RfaURL yields an empty string, since the default itself is empty.
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("RfaURL", "");
            }
        }

        public string Url
        {
            get
            {
                // A config value of exactly 1 sends the window to the configured redirection page
                // and skips the request below. Any other value, including the default 0, builds
                // the request.
                if (HcmPayrollPluginConfigHelper.GetINIDCEValue("OpenGLViaPlugin", "0").CompareTo("1") == 0)
                {
                    return HcmPayrollPluginConfigHelper.GetINIDCEValue("PluginRedirectionUrl", "https://qbdt-payroll-benefits.app.example/qbdt-payroll-benefit/guideline-redirection");
                }
                else
                {
                    StringBuilder oauthUrl = new StringBuilder(HcmPayrollPluginConfigHelper.GetINIDCEValue("IDGURL", "https://appcenter.example/app/connect/oauth2"));
                    // Joins the first parameter with ? and later ones with &, so the IDGURL value
                    // must be an address without a query string of its own.
                    oauthUrl.Append("?client_id=").Append(HcmPayrollPluginConfigHelper.GetINIDCEValue("clientid", "YOUR_CLIENT_ID"));
                    StringBuilder redirectUri = new StringBuilder(HcmPayrollPluginConfigHelper.GetINIDCEValue("GuidelineURL", "https://my.guideline.com/api/v1/oauth/quickbooks_desktop/sso_redirect"));
                    redirectUri.Append("?");

                    // Picks the intent from the status variable: 0 gives new_prospect, 1 and 4
                    // give plan_setup, and 2 gives manage_plan. Any other value, including an
                    // empty one, adds nothing, so the redirect address ends in a bare ?.
                    switch (proxyToQb.GetACEVariableValue("Payroll.GuidelineStatus"))
                    {
                        case "0":
                            redirectUri.Append("intent=new_prospect");
                            break;
                        case "1":
                        case "4":
                            redirectUri.Append("intent=plan_setup");
                            break;
                        case "2":
                            redirectUri.Append("intent=manage_plan");
                            break;
                    }
                    // The whole redirect address is percent-encoded as one value, so its ? and =
                    // do not break the outer query. For example, ?intent=plan_setup becomes
                    // %3Fintent%3Dplan_setup.
                    oauthUrl.Append("&redirect_uri=").Append(Uri.EscapeDataString(redirectUri.ToString()));
                    oauthUrl.Append("&response_type=").Append(HcmPayrollPluginConfigHelper.GetINIDCEValue("responsetype", "code"));
                    oauthUrl.Append("&scope=").Append(HcmPayrollPluginConfigHelper.GetINIDCEValue("scope", "com.intuit.quickbooks.desktop.global"));
                    // A new GUID is generated on every read of Url, so each read carries a
                    // different state value.
                    oauthUrl.Append("&state=").Append(Guid.NewGuid().ToString());
                    oauthUrl.Append("&realm_id=" + proxyToQb.GetIUSRealmId());
                    // The assembled request is only the fallback: a configured URL key replaces it
                    // entirely, including the state and realm parameters.
                    return HcmPayrollPluginConfigHelper.GetINIDCEValue("URL", oauthUrl.ToString());
                }
            }
        }

        public string WindowTitle
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("WindowTitle", "QuickBooks Payroll");
            }
        }

        public string Width
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("WindowWidth", "1000");
            }
        }

        public string Height
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("WindowHeight", "800");
            }
        }

        public string MinHeight
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("WindowMinHeight", "400");
            }
        }

        public string MinWidth
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("WindowMinWidth", "500");
            }
        }

        public string RFAShowRFA
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("RfaShowRFA", "True");
            }
        }

        public string RFAPointOfNeed
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("RfaPointOfNeed", "PayrollHcmGuidelineLaunch");
            }
        }

        /// <summary>
        /// WindowType defaults to MDI, the same window mode the attribute names.
        /// </summary>
        public string WindowType
        {
            get
            {
                return HcmPayrollPluginConfigHelper.GetINIDCEValue("WindowType", "MDI");
            }
        }

        /// <summary>
        /// Created with the instance and used only by Url, for the status variable and the realm
        /// ID.
        /// </summary>
        private ProxyToQb proxyToQb = new ProxyToQb();
    }
}
