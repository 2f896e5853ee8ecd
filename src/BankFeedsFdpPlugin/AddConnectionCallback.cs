/*
 * Serves as the browser callback for the AddConnection plugin and acts on almost nothing. It
 * declines downloads, lets every navigation proceed, returns no configuration and ignores the
 * other events. Its only state is the static browserInstanceId, which is set when a browser
 * context is created. Because the field is static, it holds the id of the most recently created
 * instance and is shared by all objects of this class.
 */
using BrowserCore.Interfaces;
using System.Dynamic;

namespace QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin
{
    [AppShellCallback("AddConnection")]
    class AddConnectionCallback : IBrowserCallback
    {
        /// <summary>
        /// Stays empty until onBrowserContextCreated runs.
        /// </summary>
        public static string browserInstanceId = string.Empty;
        #region DownloadHandling
        public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
            // Every download request is declined. The out parameter must still be assigned before
            // returning.
            browserDownload = null;
            return false;
        }

        #endregion

        #region BrowserLifetimeEventHandling
        public void onBrowserContextCreated(string bIId)
        {
            browserInstanceId = bIId;
        }

        public void onBrowserTitleChanged(ref string browserTitle)
        {
        }

        public void onClose()
        {
        }

        public void onPageLoaded()
        {
        }
        #endregion

        #region NavigationEventHandling
        public bool onBeforeNavigate(string url, ref string redirected)
        {
            // Return false to continue with browser.loadUrl
            return false;
        }

        public void onPageLoadError(string error, string url)
        {
        }

        public void onPageLoading()
        {
        }
        #endregion

        #region PopUpHandling
        public void onPagePopUp(string url, bool isModalWindow)
        {
        }
        #endregion

        #region ExtensionHandling
        public void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow)
        {
        }

        public void SetConfiguration(ExpandoObject _eo)
        {
        }

        public ExpandoObject GetConfiguration()
        {
            // No configuration is provided, so callers receive null.
            return null;
        }
        #endregion
    }
}
