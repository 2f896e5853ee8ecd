// Stand-in for the AppShell host: the browser manager. There is no WPF here, so no window has a browser control.
namespace QuickBooks.Browser
{
    using System.Windows.Controls;
    using StandIns;

    public partial class QBBrowser
    {
        public static QBBrowser Instance { get; } = new QBBrowser();

        /// <summary>The WPF control of a browser window: none here (WPF does not run under Mono).</summary>
        public UserControl GetBrowserControl(string browserInstanceId)
        {
            return null;
        }

        public void ExecuteJavaScript(string browserInstanceId, string script)
        {
            StandIn.Record("QBBrowser", "ExecuteJavaScript " + browserInstanceId + " " + script);
        }
    }
}
