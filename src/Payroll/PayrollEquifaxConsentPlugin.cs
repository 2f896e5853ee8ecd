/*
 * Describes a modal consent window whose URL, title, size and PreRoaUrl can each be overridden
 * from configuration. Every getter goes through GetEqifaxConsentDCEValue, which reads the
 * PayrollEquifaxConsentPlugin section and returns the caller's default when the value is empty or
 * the read fails. Url adds the Context string to the end of the chosen address.
 */
using System;
using ManagedCommon.Utils.Tracing;
using QuickBooks.AppShell.Plugins.Common;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    [AppShellPlugin("PayrollEquifaxConsentPlugin",
    "https://http-download.example/qbCapital/html/QBDT_Payroll_Equifax.html",
    "Modal", "QBDT_OII", WindowTitle = "Income and employment verification",
    Width = "900",
    Height = "720",
    MinHeight = "720",
    MinWidth = "900",
    BringMDIWindowToTop = "False",
    IsWindowResizable = "False",
    HapId = "article000739",
    PreRoaUrl = "https://http-download.example/OIIRealm/PreROAV2.html")]
    class PayrollEquifaxConsentPlugin
    {
        public string Context { get; set; }

        public string Url
        {
            get
            {
                String consentURL = GetEquifaxConsentPayrollURL();
                // Context is appended verbatim with no separator, so it must carry its own leading
                // ? or &. For example, a base of page.html and a Context of ?id=7 yields
                // page.html?id=7.
                if (Context.Length > 0)
                {
                    consentURL += Context;
                }
                return consentURL;
            }
        }

        public String WindowTitle
        {
            get
            {
                return GetEqifaxConsentDCEValue("WindowTitle", "Income and employment verification");
            }
        }

        public string Width
        {
            get
            {
                return GetEqifaxConsentDCEValue("WindowWidth", "900");
            }
        }

        public string Height
        {
            get
            {
                return GetEqifaxConsentDCEValue("WindowHeight", "720");
            }
        }

        public string PreRoaUrl
        {
            get
            {
                return GetEqifaxConsentDCEValue("PreROAURL", "https://http-download.example/OIIRealm/PreROAV2.html");
            }
        }

        /// <summary>
        /// The local default and the helper's default are the same address, and the helper never
        /// returns an empty string here. The configured value is therefore used whenever one
        /// exists, and this default otherwise.
        /// </summary>
        public string GetEquifaxConsentPayrollURL()
        {
            string url = "https://http-download.example/qbCapital/html/QBDT_Payroll_Equifax.html";
            try
            {
                string DCEUrl = GetEqifaxConsentDCEValue("URL", "https://http-download.example/qbCapital/html/QBDT_Payroll_Equifax.html");
                if (!string.IsNullOrEmpty(DCEUrl))
                {
                    url = DCEUrl;
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("Equifax::GetEquifaxConsentPayrollURL some problem occured, will return base url!! Exception:" + e.Message);
            }
            return url;
        }

        public static string GetEqifaxConsentDCEValue(string section, string defaultValue)
        {
            // Starts empty so that a failed read falls through to defaultValue below instead of
            // returning.
            string value = "";
            try
            {
                value = ConfigHelper.GetValueFromDCE("PayrollEquifaxConsentPlugin", section);
            }
            catch (Exception e)
            {
                TraceMessage.Error("PayrollEquifaxConsentPlugin: Error while GetValueFromDCE for " + section + ": " + e.Message);
            }
            if (!string.IsNullOrEmpty(value))
            {
                return value;
            }
            return defaultValue;
        }
    }
}
