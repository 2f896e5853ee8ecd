// Stand-in for the AppShell host: the browser manager. Cookies of a browser window come from [Cookies] of the settings file.
namespace QuickBooks.Browser
{
    using StandIns;

    public partial class QBBrowser
    {
        public string getCookieFromBrowser(string browserInstanceId, string cookieName)
        {
            return StandIn.Value("Cookies", cookieName);
        }
    }
}
