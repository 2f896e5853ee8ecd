/*
 * Describes a modal onboarding plugin that needs an authenticated realm, exposing window,
 * authentication and pre-sign-in page settings to its host. Most values come from a JSON context
 * set through Context and read by SafeValue, with the attribute's values as fallbacks. Url has no
 * fallback and is null when the context lacks it. A separate group of settings follows a remote
 * configuration flag: IsPreROAV3Enabled decides whether a close-time message is shown, what that
 * message says, and how large the minimum window is.
 */
using ManagedCommon.Utils.Tracing;
using Newtonsoft.Json;
using QuickBooks.AppShell.Plugins.Common;
using System;

namespace QuickBooks.AppShell.Plugins.Payments
{
    [AppShellPlugin("PaymentsOnboardingPlugin", null, "MODAL", "QBDT_OII",
        AuthRealmRequired = "true",
        WindowTitle = "Payments Onboarding",
        MinHeight = "300",
        MinWidth = "400",
        IsWindowResizable = "true",
        RFAPreRoaUrl = "https://download.example/oii/RFA/RFAPreROA.html",
        RFAUrl = "",
        RFAShowEducationPopUp = "False",
        RFABusinessRoles = "CA",
        RFAShowRFA = "True",
        PreRoaUrl = "https://download.example/OIIRealm/PreROAV2.html",
        RFAPointOfNeed = "PaymentsOnboarding",
        AuthMMACARoleCheckRequired = "true")]
    class PaymentsOnboardingPlugin
    {
        private string _contextStr = "";
        /// <summary>
        /// Null until Context parses successfully; while it is null, every SafeValue call returns
        /// its default.
        /// </summary>
        private dynamic _jsonContext = null;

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
                    _jsonContext = JsonConvert.DeserializeObject(value);
                }
                catch (Exception e)
                {
                    // On failure the earlier parsed context, if any, stays in use.
                    TraceMessage.Warning(string.Format("Exception in Set Context: {0}", e));
                }
            }
        }

        public string WindowType
        {
            get
            {
                // An absent or zero allowMove yields "MODAL", and any other value yields the
                // mixed-case "Modal".
                if (SafeValue("allowMove", 0) == 0)
                {
                    return "MODAL";
                }

                return "Modal";
            }
        }

        public string Url
        {
            get
            {
                // Null when the context has no url, matching the null URL in the attribute.
                return SafeValue("url", null);
            }
        }

        public string WindowTitle
        {
            get
            {
                return SafeValue("title", "Payments Onboarding");
            }
        }

        public string Width
        {
            get
            {
                return SafeValue("width", "1000");
            }
        }

        public string Height
        {
            get
            {
                return SafeValue("height", "720");
            }
        }

        public string Auth
        {
            get
            {
                return SafeValue("auth", "QBDT_OII");
            }
        }

        public string RFAShowRFA
        {
            get
            {
                // Context keys are matched by their exact spelling, so this one must be sent as
                // RfaShowRFA and the one below as RFABusinessRoles.
                return SafeValue("RfaShowRFA", "True");
            }
        }

        public string RFABusinessRoles
        {
            get
            {
                return SafeValue("RFABusinessRoles", "CA");
            }
        }


        public string RFAPreRoaUrl
        {
            get
            {
                // The key spelling RFAPreROAURL differs from the property name.
                return SafeValue("RFAPreROAURL", "https://download.example/oii/RFA/RFAPreROA.html");
            }
        }

        public string RFAUrl
        {
            get
            {
                return SafeValue("RFAUrl", "");
            }
        }

        public string PreRoaUrl
        {
            get
            {
                return SafeValue("PreRoaUrl", "https://download.example/OIIRealm/PreROAV2.html");
            }
        }

        public string RFAPointOfNeed
        {
            get
            {
                return SafeValue("RFAPointOfNeed", "PaymentsOnboarding");
            }
        }

        public string AuthMMACARoleCheckRequired
        {
            get
            {
                return SafeValue("AuthMMACARoleCheckRequired", "true");
            }
        }

        public string IsPreROAV3Enabled
        {
            get
            {
                return getIsPreROAV3Enabled();
            }
        }

        public string ShowPreCloseMsg
        {
            get
            {
                return getShowPreCloseMsg();
            }
        }

        public string MinHeight
        {
            get
            {
                return GetMinHeight();
            }
        }

        public string MinWidth
        {
            get
            {
                return GetMinWidth();
            }
        }

        public string UserMsgOnPreClose
        {
            get
            {

                return getUserMsgOnPreClose();
            }
        }

        /// <summary>
        /// Only a configured value equal to "false", ignoring case, turns the flag off. An empty or
        /// missing value, or anything else such as "no", gives "true".
        /// </summary>
        public string getIsPreROAV3Enabled()
        {
            string value = ConfigHelper.GetValueFromDCE("PaymentsTron", "IsPreROAV3Enabled");
            if (!string.IsNullOrEmpty(value))
            {
                if (value.ToLower() == "false")
                    return "false";
                else
                    return "true";
            }
            else
                return "true";
        }

        public string getShowPreCloseMsg()
        {
            // This method and the next two each read IsPreROAV3Enabled afresh, so every call
            // consults configuration again.
            if (IsPreROAV3Enabled.ToLower() == "true")
                return "true";
            else
                return "false";
        }

        public string GetMinHeight()
        {
            // With the flag on, the minimum grows to 780 by 1210; with it off, it matches the 300
            // by 400 declared in the attribute.
            if (IsPreROAV3Enabled.ToLower() == "true")
                return "780";
            else
                return "300";
        }

        public string GetMinWidth()
        {
            if (IsPreROAV3Enabled.ToLower() == "true")
                return "1210";
            else
                return "400";
        }

        public string getUserMsgOnPreClose()
        {
            // The configured message is used only while the pre-close message is shown. Without a
            // configured message, a built-in text is returned whose company_name, new_line and
            // <Bold> tokens pass through unchanged here. When the message is not shown, the result
            // is empty whatever configuration holds.
            string value = ConfigHelper.GetValueFromDCE("PaymentsTron", "UserMsgOnPreClose");
            if (!string.IsNullOrEmpty(value) && ShowPreCloseMsg.ToLower() == "true")
                return value;
            else if (ShowPreCloseMsg.ToLower() == "true")
                return "Intuit Account setup for <Bold>company_name<Bold> is pending.new_lineMake sure to set up an Intuit Account to run payments new_lineusing your Intuit Account.new_line new_lineYou can also set up an Intuit Account anytime, by going to <Bold>Company<Bold>, <Bold>My Company<Bold>, and selecting <Bold>Sign in<Bold>.";
            else
                return string.Empty;
        }

        private dynamic SafeValue(string key, object defaultValue)
        {
            try
            {
                // A missing key gives null and falls to the default; with no parsed context the
                // indexer throws, which is logged and the default returned.
                return _jsonContext[key] ?? defaultValue;
            }
            catch (Exception e)
            {
                TraceMessage.Warning(string.Format("Exception in SafeValue: {0}", e));
            }
            return defaultValue;
        }
    }
}
