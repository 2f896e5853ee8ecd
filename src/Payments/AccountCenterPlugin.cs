/*
 * Describes an account-center browser window. The plugin class keeps a JSON context string and
 * derives the window type, address, title and size from it, falling back to fixed defaults. The
 * callback class records the browser instance id and otherwise answers every browser event with a
 * no-op or a refusal. The remaining classes expose a hostWindow object and shared payment business
 * objects to the page under names bound to this plugin id. Until Context is set, every getter
 * returns its default.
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

namespace QuickBooks.AppShell.Plugins.Payments
{
    [AppShellPlugin("AccountCenterPlugin"
                , null
                , "MDI"
                , "None"
                , Hydrator = "PAYMENTS_OII_FULL"
                , WindowTitle = "Account Center"
                , Height = "720"
                , Width = "1000"
                , MinHeight = "720"
                , MinWidth = "1000"
                , BringMDIWindowToTop = "true"
                , IsWindowResizable = "true")]
    class AccountCenterPlugin
    {
        /// <summary>
        /// Parsed context, null until a context string parses. SafeValue and SafeValueInt index it
        /// dynamically and treat any binder failure as a request for the default, including
        /// indexing while it is still null.
        /// </summary>
        dynamic _jsonContext;

        private string _contextStr = "";

        public string Context
        {
            get { return _contextStr; }
            set
            {
                _contextStr = value;
                // The raw string is stored even when parsing fails. A bad string then leaves the
                // previous parse in place, so the getters keep answering from the last good
                // context or from their defaults.
                try { 
                    _jsonContext = JsonConvert.DeserializeObject(value); 
                }
                catch (Exception e) 
                {
                    TraceMessage.Warning(string.Format("Exception in Set Context: {0}", e));
                }
            }
        }

        public string WindowType
        {
            get
            {
                // Example: allowMove 0 or missing gives MDI, and allowMove 1 or any other number
                // gives Modal. A value that cannot convert to int falls back to 0, so it also
                // gives MDI.
                return SafeValueInt("allowMove", 0) == 0 ? "MDI" : "Modal";
            }
        }

        public string Url
        {
            get
            {
                // There is no fallback address here: without a url key the result is null.
                return SafeValue("url", null);
            }
        }

        public string WindowTitle
        {
            get
            {
                return SafeValue("title", "Account Center");
            }
        }
        public string Width
        {
            get
            {
                return SafeValue("width", "1000") ;
            }
        }
        public string Height
        {
            get
            {
                return SafeValue("height", "720");
            }
        }

        /// <summary>
        /// A missing key makes the indexer yield null, so ?? supplies the default; otherwise the
        /// value is converted to string. Any exception, such as a null context, non-object JSON or
        /// an unconvertible value, is logged as a warning and also yields the default.
        /// </summary>
        private string SafeValue(string key, string defaultValue)
        {
            try { return _jsonContext[key] ?? defaultValue; }
            catch (Exception e) 
            {
                TraceMessage.Warning(string.Format("Exception in SafeValue: {0}", e));
            }
            return defaultValue;
        }

        private int SafeValueInt(string key, int defaultValue)
        {
            // Same pattern as SafeValue, but the dynamic result must convert to int; a value that
            // fails that conversion lands in the catch and returns defaultValue.
            try { return _jsonContext[key] ?? defaultValue; }
            catch (Exception e)
            {
                TraceMessage.Warning(string.Format("Exception in SafeValueInt: {0}", e));
            }
            return defaultValue;
        }
    }

    [AppShellCallback("AccountCenterPlugin")]
    class AccountCenterPluginCallback : BrowserCore.Interfaces.IBrowserCallback
    {
        /// <summary>
        /// Set only by onBrowserContextCreated; null until the browser reports its context.
        /// </summary>
        private string _myBrowserInstance;
        public string BrowserInstance
        {
            get { return _myBrowserInstance; }
        }
        public void onPageLoading()
        {
        }
        public void onPageLoaded()
        {
        }
        /// <summary>
        /// Returns false for every url and leaves redirected unchanged.
        /// </summary>
        public bool onBeforeNavigate(string url, ref string redirected)
        {
            return false;
        }
        public void onPageLoadError(string error, string url)
        {
        }
        public void onBrowserContextCreated(string bIId)
        {
            _myBrowserInstance = bIId;
        }
        /// <summary>
        /// Every download is refused, with a null download handler.
        /// </summary>
        public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
            browserDownload = null;
            return false;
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

    /// <summary>
    /// The page's hostWindow calls are accepted but do nothing for this plugin.
    /// </summary>
    [AppShellJSObject("hostWindow", PluginId = "AccountCenterPlugin")]
    class BrowserWindowAccountCenter
    {
        public void setWindowTitle(string title)
        {
        }

        public void closeWindow()
        {
        }
    }

    /// <summary>
    /// This class and the two below add no members; they re-expose shared payment objects under the
    /// listed JavaScript names for this plugin id.
    /// </summary>
    [AppShellJSObject("AccountCenterInfo", PluginId = "AccountCenterPlugin")]
    class AccountCenterInfo : QBBizObjects.BizInterOps.Payments.AccountCenterInfo
    {
    }

    [AppShellJSObject("AuthenticateFromQBDT", PluginId = "AccountCenterPlugin")]
    class AuthenticateFromQBDTAccountCenter : QBBizObjects.BizInterOps.Payments.AuthenticateFromQBDT
    {
    }

    [AppShellJSObject("PaymentsCompanyInfo", PluginId = "AccountCenterPlugin")]
    class PaymentsCompanyInfoAccountCenter : QBBizObjects.BizInterOps.Payments.PaymentsCompanyInfo
    {
    }
}
