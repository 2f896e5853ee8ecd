// Stand-in for the AppShell host: the browser manager. There is no WPF here, so no window has a browser control.
namespace QuickBooks.Browser
{
    using StandIns;

    public partial class QBBrowser
    {
        /// <summary>Asks a browser window to sign in and hydrate on demand: recorded; the answer from [QBBrowser].</summary>
        public bool doQBDTODHydration(string browserInstanceId, string targetBrowserInstanceId, MessageType type, string message)
        {
            StandIn.Record("QBBrowser", "doQBDTODHydration " + targetBrowserInstanceId + " " + type + " " + message);
            return StandIn.Flag("QBBrowser", "doQBDTODHydration");
        }
    }
}
