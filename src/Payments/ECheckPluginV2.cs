/*
 * Defines an e-check receipt window that is both its own plugin description and its browser
 * callback. Window type, title, size and callout control id come from a JSON context with fixed
 * fallbacks. The address joins a configured base URL to a relative path taken from that context.
 * The class keeps the browser instance id when the browser creates its context and otherwise
 * ignores browser events, while the other classes publish hostWindow and payment objects to the
 * page under this plugin id.
 */
using System;
using System.Security.Cryptography;
using System.Windows;
using BrowserCore.Interfaces;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using Microsoft.Win32;
using QBBizObjects.BizInterOps.Payments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuickBooks.AppShell.Plugins.Payments
{
    [AppShellCallback("ECheckPluginV2")]
    [AppShellPlugin("ECheckPluginV2"
         , "none"
         , "Callout"
         , "None"
         , Height = "500"
         , Width = "630"
         , WindowTitle = "E-Check receipt"
         , CalloutControlId = "14352"
         , IsWindowResizable = "False"
         , MinHeight = "500"
         , MinWidth = "630"
         , BringMDIWindowToTop = "False"
         , HapId = "article000008"
        )]
    class ECheckPluginV2 : BrowserCore.Interfaces.IBrowserCallback
    {
        /// <summary>
        /// Parsed context, null until a context string parses; safeValue and safeValueInt rely on
        /// exceptions from indexing it to fall back to their defaults.
        /// </summary>
        private dynamic jsonContext;
        private string myBrowserInstance;
        private static readonly object _lockObject = new object();
        public string BrowserInstance 
        {
            get { return myBrowserInstance; }
        }

        private string contextStr = "";
        /// <summary>
        /// Created with each instance and used only by GetPluginBaseURL.
        /// </summary>
        private ProxyToQb proxyToQb = new ProxyToQb();

        public string Context
        {
            get { return contextStr; }
            set { 
                // The raw string is kept even if parsing fails. The failure is swallowed without
                // logging, and the previous parse stays in jsonContext.
                contextStr = value;
                try { 
                    jsonContext = JsonConvert.DeserializeObject(value); 
                }
                catch (Exception e) 
                {
                    int t = e.HResult;
                }
                }
        }

        public string WindowType
        {
            get
            {
                // Only an allowMove of exactly 1 opens a Modal window; 0, a missing key or any
                // other value keeps the Callout.
                return (1== safeValueInt("allowMove", 0)) ? "Modal" : "Callout";
            }
        }
        public string WindowTitle
        {
            get
            {
                return safeValue("title", "E-Check receipt");
            }
        }
        public string Width
        {
            get
            {
                return safeValue("width", "630") ;
            }
        }
        public string Height
        {
            get
            {
                return safeValue("height", "500");
            }
        }
        public string CalloutControlId
        {
            get
            {
                // The context key is spelled callOutId; when it is absent, the same control id as
                // in the attribute is used.
                return safeValue("callOutId" , "14352");
            }
        }

        private string safeValue(string key, string defaultValue)
        {
            try 
            {
                // A missing key gives null, and ?? returns the default. Any binder exception also
                // ends in the default, silently.
                return jsonContext[key] ?? defaultValue;
            }
            catch (Exception) {}
           return defaultValue;
        }

        private int safeValueInt(string key, int defaultValue)
        {
            try
            {
                // There is no ?? here: a missing key returns null, and converting null to int
                // throws. The catch then returns the default, so an absent key still yields
                // defaultValue.
                return (jsonContext[key]);
            }
            catch (Exception) { }
            return defaultValue;
        }
        
        public string Url
        {
            get
            {
                // Example: with a configured base "B/" and a context url "receipt", the result is
                // "B/receipt"; with no url key, only the base is returned. No separator is
                // inserted, so the base must end where the path begins.
                return GetPluginBaseURL() + safeValue("url", "");
            }
        }

        private string GetPluginBaseURL()
        {
            try
            {
                // Reads the base from configuration through proxyToQb under these three names. An
                // empty result or any exception falls through to the fixed address below.
                string baseUrl = proxyToQb.GetURLFromConfig("ECHECK_WIDGET_V2_APP_SHELL_BASE_URL", "eCheckWidgetV2", "appShellBaseUrl");

                if (!string.IsNullOrEmpty(baseUrl))
                    return baseUrl;
            }
            catch (Exception) { }

            return "https://echeck-app.example/app/";
        }

        public void onPageLoading()
        {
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
        public void onBrowserContextCreated(string bIId)
        {
            // Stored for the BrowserInstance getter; every other callback in this class is a no-op
            // or returns false or null.
            myBrowserInstance = bIId;
        }
        public void onBrowserTitleChanged(ref string browserTitle)
        {
        }
        public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
            browserDownload = null;
            return false;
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

    /// <summary>
    /// The hostWindow methods are accepted but have no effect for this plugin.
    /// </summary>
    [AppShellJSObject("hostWindow", PluginId = "ECheckPluginV2")]
    class BrowserWindow
    {
        public void setWindowTitle(string title)
        {
        }

        public void closeWindow()
        {
        }
    }
 
    /// <summary>
    /// This class and the three below are empty subclasses that re-expose shared payment business
    /// objects to the page under these names for ECheckPluginV2.
    /// </summary>
    [AppShellJSObject("PaymentsCompanyInfo", PluginId = "ECheckPluginV2")]
    class PaymentsCompanyInfo : QBBizObjects.BizInterOps.Payments.PaymentsCompanyInfo
    {
    }

    [AppShellJSObject("ECheckBizLogic", PluginId = "ECheckPluginV2")]
    class ECheckBizLogic : QBBizObjects.BizInterOps.Payments.ECheckBizLogic
    {
    }

    [AppShellJSObject("CurrentTransaction", PluginId = "ECheckPluginV2")]
    class CurrentTransaction : QBBizObjects.BizInterOps.Payments.CurrentTransaction
    {
    }

    [AppShellJSObject("AuthenticateFromQBDT", PluginId = "ECheckPluginV2")]
    class AuthenticateFromQBDT : QBBizObjects.BizInterOps.Payments.AuthenticateFromQBDT
    {
    }


}
