/*
 * Supplies window settings and a start URL for a plugin hosted in an MDI window, reading each
 * setting from a JSON context string and falling back to fixed defaults. Setting Context parses
 * the string once, and every getter then looks up one key through SafeValue. SafeValue returns the
 * default whenever the context is unset, unparsable or lacks the key. Url also wraps the page
 * address in a login URL whose base comes from configuration through ProxyToQb.
 */
using Newtonsoft.Json;
using System;
using ManagedCommon.Utils.Tracing;
using System.Web;
using ManagedCommon.Utils;

namespace QuickBooks.AppShell.Plugins.Payments
{
    [AppShellPlugin("PaymentLinksPlugin", "https://paymentlinks.example/paymentrequests?appSource=qbdt", "MDI", "None",
        Hydrator = "PAYMENTS_OII_FULL",
        WindowTitle = "Payment Links",
        Width = "800",
        Height = "800",
        MinHeight = "600",
        MinWidth = "500",
        BringMDIWindowToTop = "true",
        IsWindowResizable = "false")]
    class PaymentLinksPlugin
    {
        private string contextStr = "";


        /// <summary>
        /// Holds the parsed context and stays null until Context parses successfully, which makes
        /// SafeValue fall back to defaults.
        /// </summary>
        private dynamic jsonContext = null;

        private ProxyToQb proxyToQb = new ProxyToQb();

        public string Context
        {
            get
            {
                return contextStr;
            }

            set
            {
                contextStr = value;
                // A parse failure is swallowed, so the previously parsed object stays in place and
                // the getters keep reading the earlier context.
                try
                {
                    jsonContext = JsonConvert.DeserializeObject(value);
                }
                catch (Exception)
                {
                }
            }
        }

        public string WindowType
        {
            get
            {
                return SafeValue("windowtype", "MDI");
            }
        }

        public string WindowTitle
        {
            get
            {
                return SafeValue("title", "Payment Links");
            }
        }

        public string Width
        {
            get
            {
                return SafeValue("width", "800");
            }
        }

        public string Height
        {
            get
            {
                return SafeValue("height", "800");
            }
        }

        public string Auth
        {
            get
            {
                return SafeValue("auth", "None");
            }
        }

        public string Url
        {
            get
            {
                string Url = null;
                string baseUrl = null;

                try
                {
                    Url = SafeValue("url",null);

                    Url = (Url == null) ? "https://paymentlinks.example/paymentrequests?appSource=qbdt" : HttpUtility.UrlEncode(Url);
                    
                    baseUrl = GetPaymentLoginURL();                    

                    return baseUrl + Url;

                }
                catch (Exception e)
                {
                    TraceMessage.Warning(string.Format("Exception in Fetching plugin URL: {0}", e));
                }

                // Reached only after an exception, returning whatever Url held at that point
                // without the login prefix.
                return Url;
            }
        }

        private string GetPaymentLoginURL()
        {
            string baseUrl = "https://paymentslogin.example/j/qbn/auth/employee?url=";
            string urlFromConfig = null;
            try
            {
                // A non-empty configured base replaces the default, and "?url=" is appended so the
                // page address can follow as its value.
                urlFromConfig = proxyToQb.GetURLFromConfig("PAY_AUTH_URL", "dtAppShell", "payAuthUrl");               

                if (!string.IsNullOrEmpty(urlFromConfig))
                {
                    baseUrl = urlFromConfig + "?url=";
                }
            }
            catch (Exception e)
            {
                TraceMessage.Warning(string.Format("Exception in GetPaymentLoginURL : {0}", e));
            }

            return baseUrl;

        }

        private dynamic SafeValue(string key, object defaultValue)
        {
            try
            {
                // A missing key yields null from the indexer and falls to the default, while a
                // null context throws and is caught below.
                return jsonContext[key] ?? defaultValue;
            }
            catch (Exception e)
            {
                TraceMessage.Warning(string.Format("Exception in SafeValue: {0}", e));
            }
            return defaultValue;
        }
    }

}
