/*
 * Handles browser events for the window registered as "SASPlugin". When its browser context is
 * created, it records the id both locally and in the shared SASBrowserIdRepo, so script can later
 * be run there. It accepts every download and saves each one silently to the temp folder under a
 * timestamped name; other events are accepted and ignored.
 */
using System;
using System.Dynamic;
using ManagedCommon.Utils.Tracing;
using BrowserCore.Interfaces;


namespace QuickBooks.AppShell.Plugins.SASPlugin
{
    [AppShellCallback("SASPlugin")]
    class SASPluginCallback : IBrowserCallback
    {
        string myBrowserInstance;
        public string BrowserInstance
        {
            get { return myBrowserInstance; }
        }

        public void onBrowserContextCreated(string bIId)
        {
            SASBrowserIdRepo.Instance.setBrowserId(bIId);
            myBrowserInstance = bIId;
        }

        public void onPageLoaded() { }

        public bool onBeforeNavigate(string url, ref string redirected)
        { return false; }

        public void onPageLoadError(string error, string url) { }

        public void onPageLoading() { }

        /// <summary>
        /// Always returns true with a new SNSBrowserDownload, so no download is refused here.
        /// </summary>
        public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
            browserDownload = new SNSBrowserDownload(browserDownloadItem); 
            return true;
        }

        public void onBrowserTitleChanged(ref string browserTitle) { }

        public void onClose() { }

        public void onPagePopUp(string url, bool isModalWindow) { }

        public void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow) { }

        public void SetConfiguration(ExpandoObject _eo) { }

        public ExpandoObject GetConfiguration() { return null; }
    }

    public class SNSBrowserDownload : IBrowserDownload
    {
       private IBrowserDownloadItem _BrowserDownloadItem;

        public SNSBrowserDownload(IBrowserDownloadItem browserDownloadItem)
        {
            _BrowserDownloadItem = browserDownloadItem;
        }

        /// <summary>
        /// Recomputed on each read, so two reads can give different paths. For example, "scan.pdf"
        /// becomes "scan_" plus a 17-digit local timestamp plus ".pdf" in the user's temp folder.
        /// </summary>
        public string DownloadFilePath
        {
            get
            {
                return System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileNameWithoutExtension(_BrowserDownloadItem.SuggestedFileName) + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + System.IO.Path.GetExtension(_BrowserDownloadItem.SuggestedFileName));
            }
        }

        public bool SilentDownloadEnable
        {
            get
            {
                return true;
            }
        }
    }
}
