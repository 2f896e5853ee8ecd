/*
 * Describes the CampsCefPlugin MDI window, whose attribute gives no entry address and Auth "none".
 * Its URL and auth mode come from the JSON context that CampsBizLogic.launchUrl builds. Setting
 * Context parses the text. Url and Auth each look up their key through SafeValue. Either one falls
 * back to CampsCefPluginDefaults when the key is missing or null, or when no context has been
 * parsed.
 */
using System;
using Newtonsoft.Json;
using ManagedCommon.Utils.Tracing;

namespace QuickBooks.AppShell.Plugins.Camps
{
    [AppShellPlugin("CampsCefPlugin", EntryUri: null, HostType: "MDI", Auth: "none",
        WindowTitle = "Your QuickBooks Account",
        Width = "750", Height = "580", MinWidth = "750", MinHeight = "580", BringMDIWindowToTop = "false",
        AuthRealmRequired = "false",
        IsWindowResizable = "true",
        HapId = "article000000"
    )]
    class CampsCefPlugin
    {
        dynamic _jsonContext;
        string _contextStr = String.Empty;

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
                    // If parsing throws, _jsonContext keeps its earlier value while _contextStr
                    // holds the new text.
                    _jsonContext = JsonConvert.DeserializeObject(value);
                }
                catch (Exception ex)
                {
                    TraceMessage.Error("Error in DeserializeObject in CampsCefPlugin " + ex.ToString());
                }
            }
        }

        public string Url
        {
            get
            {
                // The URL is returned exactly as stored in the context. launchUrl stores it in
                // URL-encoded form.
                return SafeValue("URL", CampsCefPluginDefaults.Url);
            }
        }

        public string Auth
        {
            get
            {
                return SafeValue("AUTH", CampsCefPluginDefaults.Auth);
            }
        }

        private string SafeValue(string key, string defaultValue)
        {
            try
            {
                // A null _jsonContext makes the index throw, and the catch returns defaultValue.
                return _jsonContext[key] ?? defaultValue;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in retrieving jsonContext value in CampsCefPlugin " + ex.ToString());
            }
            return defaultValue;
        }

    }
}
