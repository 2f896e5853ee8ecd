/*
 * Browser event callback registered under the same "MileagePlugin" name as the plugin. It records
 * the browser instance id when the context is created, so MileageBrowserIdRepo can later send
 * scripts to that browser. When the browser closes, it notifies the native bridge through
 * MileageProxyToQB. Other events do nothing: canDownload returns true with a null download object,
 * and GetConfiguration returns null.
 */
namespace QuickBooks.AppShell.Plugins.MileagePlugin
{
    using QuickBooks.Browser;
    using BrowserCore.Interfaces;
    using QuickBooks.AppShell.Plugins;
    using QuickBooks.AppShell.Plugins.Common;
    using System.Windows;

    [AppShellCallback("MileagePlugin")]
    class MileagePluginCallback : IBrowserCallback
    {
        /// <summary>
        /// Local copy of the id; nothing in this class reads it after it is set.
        /// </summary>
        private string myBrowserInstance = null;
        public void onBrowserContextCreated(string bIId)
        {
            // The shared repo copy is the one ExecuteJavaScript uses. A later context creation
            // overwrites it, so scripts go only to the most recently created browser.
            MileageBrowserIdRepo.Instance.setBrowserId(bIId);
            myBrowserInstance = bIId;
        }

        public void onPageLoaded()
        {

        }

        public bool onBeforeNavigate(string url, ref string redirected)
        {
            return false;
        }

        public void onPageLoadError(string error, string url)
        {
        }

        public void onPageLoading()
        {
        }

        public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
            bool retVal = true;
            browserDownload = null;

            return retVal;
        }

        public void onBrowserTitleChanged(ref string browserTitle)
        {
        }

        public void onClose()
        {
            // The string returned by the native call is discarded.
            MileageProxyToQB.OnMileageRateEditableClosed();
        }

        public void onPagePopUp(string url, bool isModalWindow)
        {

        }

        public void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow)
        {
           
        }

        public void SetConfiguration(System.Dynamic.ExpandoObject _eo)
        {

        }

        public System.Dynamic.ExpandoObject GetConfiguration()
        {
            return null;
        }

    }
}
