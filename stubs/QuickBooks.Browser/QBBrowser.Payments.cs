// Stand-in for the AppShell host: the browser manager's native callback ids.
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
    }
}
