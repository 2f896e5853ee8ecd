/*
 * Browser callback for the registration plugin. It records the id of the most recent browser
 * context and accepts every download request by wrapping it in WebRegMigrationPluginDownload,
 * which turns off silent download and gives no file path. The other IBrowserCallback members take
 * no action, and GetConfiguration returns null.
 */
using BrowserCore.Interfaces;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;

namespace QuickBooks.AppShell.Plugins.WebRegistration
{
    [AppShellCallback("WebRegMigrationPlugin")]
    class WebRegMigrationPluginCallback : IBrowserCallback
    {
        /// <summary>
        /// Static, so it is shared by every callback instance; each new browser context overwrites
        /// it.
        /// </summary>
        public static string browserInstanceId = string.Empty;

        public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
            // Returns true whenever the wrapper is built. Only an exception from its constructor
            // makes it false.
            var ret = false;

            try
            {
                string origUrl = browserDownloadItem.OriginalUrl;
                browserDownload = new WebRegMigrationPluginDownload(browserDownloadItem);
                ret = true;
            }
            catch (System.Exception e)
            {
                TraceMessage.Error(string.Format("WebRegMigrationPlugin::canDownload exception occurred, message={0}, trace={1}", e.Message, e.StackTrace));

                // An out parameter must be assigned on every path, so the failure path sets it to
                // null.
                browserDownload = null;
            }

            return ret;
        }

        // Variable to hold our currently active browser 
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

        public bool onBeforeNavigate(string url, ref string redirected)
        {
            // Leaves redirected unchanged and returns false for every URL.
            return false;
        }

        public void onPageLoadError(string error, string url)
        {

        }

        public void onPageLoading()
        {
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
            // No configuration is kept; SetConfiguration discards what it receives.
            return null;
        }
    }

    class WebRegMigrationPluginDownload : IBrowserDownload
    {
        /// <summary>
        /// The download item is accepted but not stored or read.
        /// </summary>
        public WebRegMigrationPluginDownload(IBrowserDownloadItem downloadItem)
        {
            SilentDownloadEnable = false;
        }

        public string DownloadFilePath
        {
            get
            {
                // An empty path leaves the choice of save location to the browser layer.
                return string.Empty;
            }
        }

        public bool SilentDownloadEnable { get; set; }
    }
}
