// Stand-in for the AppShell host: the browser manager. Messages to other browser windows are recorded.
namespace QuickBooks.Browser
{
    using StandIns;

    public partial class QBBrowser
    {
        /// <summary>Sends a hydration message from one browser window to another (to all when no target is named):
        /// recorded; true when [QBBrowser] doQBDTODHydration says the windows took it.</summary>
        public bool doQBDTODHydration(string senderBrowserId, string targetBrowserId, MessageType messageType, string message)
        {
            StandIn.Record("QBBrowser", "doQBDTODHydration " + messageType + " " + (senderBrowserId ?? "-") + " -> " + (targetBrowserId ?? "all") + " " + message);
            return StandIn.Flag("QBBrowser", "doQBDTODHydration");
        }

        public void doQBDTODHydrationAsync(string senderBrowserId, string targetBrowserId, MessageType messageType, string message)
        {
            StandIn.Record("QBBrowser", "doQBDTODHydrationAsync " + messageType + " " + (senderBrowserId ?? "-") + " -> " + (targetBrowserId ?? "all") + " " + message);
        }
    }
}
