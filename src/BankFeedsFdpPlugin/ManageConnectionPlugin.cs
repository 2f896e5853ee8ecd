/*
 * Describes the ManageConnection modal window and derives its page URL from a JSON context string.
 * Assigning Context keeps the raw text and parses it into a dynamic object. Url reads that
 * object's "URL" member. It falls back to the fixed manage-connections address when the member is
 * absent or null, or when the read throws. Reading Url before Context is set also yields the
 * fallback.
 */
using Newtonsoft.Json;
using System;
using ManagedCommon.Utils.Tracing;

namespace QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin
{
    [AppShellPlugin("ManageConnection", EntryUri: "https://bankfeeds.example/qbdt-olb-idx-ui/manageConnections",
        HostType: "Modal", Auth: "QBDT_OII", AuthRealmRequired = "true",
        WindowTitle = "Manage accounts",
        MinWidth = "800", MinHeight = "600",
        IsWindowResizable = "False",
        HapId = "article000000"
    )]
    public class ManageConnection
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
                    // On a parse failure the previously parsed object stays in place, while
                    // _contextStr already holds the new text.
                    _jsonContext = JsonConvert.DeserializeObject(value);
                }
                catch (Exception ex)
                {
                    TraceMessage.Error("IDX::Error in DeserializeObject in ManageConnection " + ex.ToString());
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
                    // With no parsed context, _jsonContext is null and this index throws. The
                    // catch then supplies the fixed address.
                    urlValue = _jsonContext["URL"] ??
                    "https://bankfeeds.example/qbdt-olb-idx-ui/manageConnections";
                }
                catch (Exception ex)
                {
                    TraceMessage.Error("IDX::Error in retrieveing jsonContext value in ManageConnection " + ex.Message);
                    urlValue = "https://bankfeeds.example/qbdt-olb-idx-ui/manageConnections";
                }
                return urlValue;
            }
        }

        /// <summary>
        /// Gives the context member for key, or defaultValue when it is missing or null, or when
        /// the lookup throws.
        /// </summary>
        private string SafeValue(string key, string defaultValue)
        {
            try
            {
                return _jsonContext[key] ?? defaultValue;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("IDX::Error in retrieving jsonContext value in ManageConnection " + ex.ToString());
            }
            return defaultValue;
        }
    }
}
