// Stand-in for the AppShell host: the browser manager's session cookies.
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
    }
}
