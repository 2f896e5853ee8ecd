/*
 * Describes the AddConnection modal window and derives its page URL from a JSON context string.
 * Setting Context stores the raw text and parses it into a dynamic object. Url then reads that
 * object's "URL" member. It uses the fixed add-connection address when the member is missing or
 * null, or when reading it throws. If Context is never set, Url therefore returns the default.
 */
using Newtonsoft.Json;
using System;
using ManagedCommon.Utils.Tracing;

namespace QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin
{
    [AppShellPlugin("AddConnection", EntryUri: "https://bankfeeds.example/qbdt-olb-idx-ui/addConnection", 
        HostType: "Modal", Auth: "QBDT_OII",
        AuthRealmRequired = "true",
        WindowTitle = "Bank Feed Setup",
        MinWidth = "800", MinHeight = "600",
        IsWindowResizable = "False",
        HapId = "article000000"
    )]
    class AddConnection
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
                    // If parsing throws, _jsonContext keeps its previous value while _contextStr
                    // already holds the new text, so the two can disagree.
                    _jsonContext = JsonConvert.DeserializeObject(value);
                }
                catch (Exception ex)
                {
                    TraceMessage.Error("IDX::Error in DeserializeObject in AddConnectionPlugin " + ex.ToString());
                }
            }
        }

        public string Url
        {
            get
            {
                string urlValue = "";

                try
                {
                    // If Context was never set, _jsonContext is null and indexing it throws. The
                    // catch then yields the default address.
                    urlValue = _jsonContext["URL"] ??
                    "https://bankfeeds.example/qbdt-olb-idx-ui/addConnection";
                }
                catch (Exception ex)
                {
                    TraceMessage.Error("IDX::Error in retrieveing jsonContext value in AddConnectionPlugin " + ex.Message);
                    urlValue = "https://bankfeeds.example/qbdt-olb-idx-ui/addConnection";
                }
                return urlValue;
            }
        }

        /// <summary>
        /// Returns the named context member, or defaultValue when the member is null or absent, or
        /// when the lookup throws (including when nothing was parsed).
        /// </summary>
        private string SafeValue(string key, string defaultValue)
        {
            try
            {
                return _jsonContext[key] ?? defaultValue;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("IDX::Error in retrieving jsonContext value in AddConnectionPlugin " + ex.ToString());
            }
            return defaultValue;
        }

    }
}
