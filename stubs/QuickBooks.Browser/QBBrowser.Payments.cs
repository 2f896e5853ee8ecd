// Stand-in for the AppShell host: the browser manager's native callback ids and on-demand login.
namespace QuickBooks.Browser
{
    using StandIns;

    public partial class QBBrowser
    {
        /// <summary>The id under which QuickBooks listens to a browser's events: [QBBrowser] NativeCallbackID.</summary>
        public string GetNativeCallbackID(string browserInstanceId)
        {
            return StandIn.Value("QBBrowser", "NativeCallbackID");
        }

        /// <summary>Signs the user in and hydrates the browser: recorded; answered from [QBBrowser] doQBDTODHydration.</summary>
        public bool doQBDTODHydration(string browserInstanceId, string targetBrowserInstanceId, MessageType messageType, string message)
        {
            StandIn.Record("QBBrowser", "doQBDTODHydration " + browserInstanceId + " " + messageType + " " + message);
            return StandIn.Flag("QBBrowser", "doQBDTODHydration");
        }
    }
}
