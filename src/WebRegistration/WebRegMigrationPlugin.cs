/*
 * Declares the registration window as a modal plugin with file download enabled, and takes its
 * start URL from a JSON context set by the host. Context parses the JSON into a dynamic object;
 * Url reads its "URL" key and falls back to the default address when the key is absent or the
 * lookup throws.
 */
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using System;

namespace QuickBooks.AppShell.Plugins.WebRegistration
{
    [AppShellPlugin("WebRegMigrationPlugin",
        "https://signup.example/registration/populateData",
        "Modal", "None",
        AuthRealmRequired="false", WindowTitle="QuickBooks Registration",
        Width = "1024", Height = "768", MinHeight = "400", MinWidth = "400",
        IsWindowResizable = "true", HapId = "article000008",
        TitleChangeSupported = "1",
        // For requesting to enable file download 
        EnableFileDownload = "True"
        )]
    class WebRegMigrationPlugin
    {
        string _contextStr = string.Empty;
        /// <summary>
        /// Stays null until a Context value parses; after a failed parse it keeps the previous
        /// object.
        /// </summary>
        dynamic _jsonContext;
        /// <summary>
        /// Created with the instance but not read by any member shown here.
        /// </summary>
        private ProxyToQb proxyToQb = new ProxyToQb();

        public WebRegMigrationPlugin()
        {
        }

        public string Context
        {
            get { return _contextStr; }
            set { 
                // The raw string is kept even when parsing fails, so the getter always echoes the
                // last value set.
                _contextStr = value;
                try
                {
                    _jsonContext = Newtonsoft.Json.JsonConvert.DeserializeObject(value);
                }
                catch (System.Exception e)
                {
                    TraceMessage.Error("Error in DeserializeObject in WebRegMigrationPlugin " + e.Message);
                }
            }
        }

        public string Url
        {
            get
            {
                string contextUrl = "";
                try
                {
                    // Looks up the uppercase "URL" key; a missing key returns null and selects the
                    // default.
                    contextUrl = _jsonContext["URL"] ?? "https://signup.example/registration/populateData";
                }
                catch (System.Exception e)
                {
                    TraceMessage.Error("Error in retrieveing jsonContext value in WebRegMigrationPlugin " + e.Message);
                    // Reached when _jsonContext is still null, among other cases; the same default
                    // is used as for a missing key.
                    contextUrl = "https://signup.example/registration/populateData";
                }
                return contextUrl;
            }
        }
    }
}
