/*
 * Pairs a browser callback with a plugin class for the status-connection window. The callback
 * stores the browser instance id in a static field and otherwise returns no-ops, false or null.
 * The plugin class parses its context string in the setter and takes the start address from the
 * "URL" entry, or from StatusConnectionPluginDefaults.Url when that entry is absent or unreadable.
 * Context has to be assigned before Url is read for the entry to be used.
 */
using System;
using System.Dynamic;
using CefSharp;
using Newtonsoft.Json;
using QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin;
using BrowserCore.Interfaces;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;

namespace QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin
{
    [AppShellCallback("StatusConnection")]
    public class StatusConnectionCallback : IBrowserCallback
    {
        /// <summary>
        /// Shared by all instances; each onBrowserContextCreated call replaces the previous id.
        /// </summary>
        public static string browserInstanceId = string.Empty;
        public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
           
            // The out parameter has to be assigned, so it is null next to the false result.
            browserDownload = null;
            return false;
        }
        
        public void onBrowserContextCreated(string bIId)
        {
            browserInstanceId = bIId;
        }
        
        public void onBrowserTitleChanged(ref string browserTitle)
        {
        }
        
        public void onClose()
        {
        }
        
        public void onPageLoaded()
        {
        }
        
        public bool onBeforeNavigate(string url, ref string redirected)
        {
            // Returns false and leaves redirected unchanged.
            return false;
        }

        public void onPageLoadError(string error, string url)
        {
        }
        
        public void onPageLoading()
        {
        }
        
        public void onPagePopUp(string url, bool isModalWindow)
        {
        }
        
        public void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow)
        {
        }

        public void SetConfiguration(ExpandoObject _eo)
        {
        }

        public ExpandoObject GetConfiguration()
        {
            // Nothing is stored, because SetConfiguration ignores its argument.
            return null;
        }
    }
    
    /// <summary>
    /// Unlike the refresh plugin, this passes both a 1000 by 800 Height and Width and separate 100
    /// by 100 minimums.
    /// </summary>
    [AppShellPlugin
    (
        "StatusConnection",
        StatusConnectionPluginDefaults.Url,
        StatusConnectionPluginDefaults.WindowType,
        StatusConnectionPluginDefaults.Auth,
        AuthRealmRequired = "true",
        WindowTitle = StatusConnectionPluginDefaults.Title,
        Height = StatusConnectionPluginDefaults.Height,
        Width = StatusConnectionPluginDefaults.Width,
        MinWidth = StatusConnectionPluginDefaults.MinWidth,
        MinHeight = StatusConnectionPluginDefaults.MinHeight,
        IsWindowResizable = "False",
        HapId = "article000000"
    )]

    public class StatusConnectionPlugin
    {
        /// <summary>
        /// Text as last assigned, returned by the getter even if parsing failed.
        /// </summary>
        string _contextStr = string.Empty;
        /// <summary>
        /// A JObject for JSON object text. It is null until the first successful parse and keeps
        /// its old value when a later parse fails.
        /// </summary>
        private dynamic _jsonContext;


        public string Context
        {
            get => _contextStr;
            set
            {
                _contextStr = value;
                try
                {
                    // Malformed text is traced and swallowed, so the setter itself never throws.
                    _jsonContext = JsonConvert.DeserializeObject(value);
                }
                catch(Exception e)
                {
                    TraceMessage.Error("IDX::Error in DeserializeObject in StatusPlugin " + e);
                }
            }
        }
        
        public string Url
        {
            get
            {
                string url = ""; 
                try
                {
                    url = _jsonContext["URL"] ?? StatusConnectionPluginDefaults.Url;
                }
                catch (Exception e)
                {
                    // Covers a null parsed value, when Context was never set or never parsed, and
                    // values that cannot be indexed by a string key.
                    TraceMessage.Error("IDX::Error in retrieveing jsonContext value in StatusPlugin " + e.Message);
                    url = StatusConnectionPluginDefaults.Url;
                }
                return url;
            }

        }
        
        string SafeValue(string key, string defaultValue)
        {
            try
            {
                // Generic form of the Url lookup: a missing key or any exception gives
                // defaultValue, and the exception is traced in full.
                return _jsonContext[key] ?? defaultValue;
            }
            catch(Exception e)
            {
                TraceMessage.Error("IDX::Error in retrieving jsonContext value in StatusPlugin " + e.ToString());
            }
            return defaultValue;
        }

    }
}
