using BrowserCore.Interfaces;
using System.Dynamic;

namespace QuickBooks.AppShell.Plugins.TaskManagerPlugin
{
    [AppShellCallback("qbdt-approval-taskmanager-ui")]
    class TaskManagerPluginCallback : IBrowserCallback
    {
        /// <summary>
        /// Static, so each new browser context overwrites it. getAuthID reads it to query cookies
        /// and gets an empty id before any context exists.
        /// </summary>
        public static string browserInstanceId = string.Empty;

        public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
            browserDownload = null;
            // Every download is refused, in line with EnableFileDownload = "False" on the plugin.
            return false;
        }
        public void onBrowserContextCreated(string bIId)
        {
            browserInstanceId = bIId;
        }

        public void onPageLoaded()
        {
            //Nothing to do as of now
        }

        public bool onBeforeNavigate(string url, ref string redirected)
        {
            return false;
        }

        public void onPageLoadError(string error, string url)
        {
            //Nothing to do as of now
        }

        public void onPageLoading()
        {
            //Nothing to do as of now
        }

        public void onBrowserTitleChanged(ref string browserTitle)
        {
            //Nothing to do as of now
        }

        public void onClose()
        {
            //Nothing to do as of now
        }

        public void onPagePopUp(string url, bool isModalWindow)
        {
            //Nothing to do as of now
        }

        public void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow)
        {
            //Nothing to do as of now
        }

        public void SetConfiguration(ExpandoObject _eo)
        {
            // Not required for this plugin
        }

        public ExpandoObject GetConfiguration()
        {
            // No configuration is exposed. Callers receive null, not an empty object.
            return null;
        }   
    }
}
