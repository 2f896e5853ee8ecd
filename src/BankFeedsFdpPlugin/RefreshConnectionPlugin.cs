/*
 * Pairs a browser callback with a plugin class for the refresh-connection window. The callback
 * only records the browser instance id in a static field, and answers every other hook with a
 * no-op, false or null. The plugin class keeps the context string it is given and parses it once,
 * in the setter, with Newtonsoft.Json. Url then reads the parsed "URL" entry and falls back to
 * RefreshConnectionPluginDefaults.Url. Context must be set before Url is read for the entry to
 * take effect.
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
    [AppShellCallback("RefreshConnection")]
    internal class RefreshConnectionCallback : IBrowserCallback
    {
        /// <summary>
        /// Static, so all instances share one value and the latest onBrowserContextCreated call
        /// overwrites it.
        /// </summary>
        public static string browserInstanceId = string.Empty;
        public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
           
            // An out parameter must be assigned before returning, so it is set to null alongside
            // the false result.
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
            // Leaves redirected exactly as passed in.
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
            // No configuration is kept, since SetConfiguration discards its argument.
            return null;
        }
    }
    
    [AppShellPlugin
    (
        "RefreshConnection",
        RefreshConnectionPluginDefaults.Url,
        RefreshConnectionPluginDefaults.WindowType,
        RefreshConnectionPluginDefaults.Auth, 
        AuthRealmRequired = "true",
        WindowTitle = RefreshConnectionPluginDefaults.Title,
        MinWidth = RefreshConnectionPluginDefaults.Width,
        MinHeight = RefreshConnectionPluginDefaults.Height,
        IsWindowResizable = "False",
        HapId = "article000000"
    )]
    public class RefreshConnection
    {
        /// <summary>
        /// Raw text as last assigned. The getter returns it even when parsing failed.
        /// </summary>
        string _contextStr = string.Empty;
        /// <summary>
        /// A JObject when the context is a JSON object. It stays null until a parse succeeds, and a
        /// later failed parse leaves the previous value in place.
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
                    // Parse errors are caught and traced, so assigning malformed text never throws
                    // to the caller.
                    _jsonContext = JsonConvert.DeserializeObject(value);
                }
                catch(Exception e)
                {
                    TraceMessage.Error("IDX::Error in DeserializeObject in RefreshPlugin " + e);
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
                    url = _jsonContext["URL"] ?? RefreshConnectionPluginDefaults.Url;
                }
                catch (Exception e)
                {
                    // Reached when no parse has succeeded, so the value is null, or when the
                    // parsed value cannot be indexed by a string key, as with a JSON array.
                    TraceMessage.Error("IDX::Error in retrieveing jsonContext value in RefreshPlugin " + e.Message);
                    url = RefreshConnectionPluginDefaults.Url;
                }
                return url;
            }
            

        }
        
        string SafeValue(string key, string defaultValue)
        {
            try
            {
                // Same lookup as Url for any key. A missing key yields defaultValue, and any
                // lookup exception is traced in full and also yields defaultValue.
                return _jsonContext[key] ?? defaultValue;
            }
            catch(Exception e)
            {
                TraceMessage.Error("IDX::Error in retrieving jsonContext value in RefreshPlugin " + e.ToString());
            }
            return defaultValue;
        }
    }
}
