// Stand-in for the AppShell host: the browser manager. There is no WPF here, so no window has a browser control.
namespace QuickBooks.Browser
{
    using StandIns;

    public partial class QBBrowser
    {
        /// <summary>A cookie of the browser's session: [Cookies] name.</summary>
        public string getCookieFromBrowser(string browserInstanceId, string cookieName)
        {
            return StandIn.Value("Cookies", cookieName);
        }

        /// <summary>Signs the browser in and hydrates it (a request to Intuit's servers): recorded; true when
        /// [QBBrowser] Hydration is set.</summary>
        public bool doQBDTODHydration(string browserInstanceId, string parentBrowserInstanceId, MessageType messageType, string message)
        {
            StandIn.Record("QBBrowser", "doQBDTODHydration " + browserInstanceId + " " + messageType + " " + message);
            return StandIn.Flag("QBBrowser", "Hydration");
        }
    }
}
