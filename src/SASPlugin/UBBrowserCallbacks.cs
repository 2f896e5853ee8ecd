/*
 * Handles browser events for the window registered as "UploadBillsPlugin" in the same way as the
 * SASPlugin callback. It records its browser id in the shared SASBrowserIdRepo and accepts every
 * download as a silent, timestamped save in the temp folder.
 */
using System.Dynamic;
using ManagedCommon.Utils.Tracing;
using BrowserCore.Interfaces;


namespace QuickBooks.AppShell.Plugins.SASPlugin
{
    [AppShellCallback("UploadBillsPlugin")]
    class UBPluginCallback : IBrowserCallback
    {
        string myBrowserInstance;
        public string BrowserInstance
        {
            get { return myBrowserInstance; }
        }

        public void onBrowserContextCreated(string bIId)
        {
            // Writes the same slot the SASPlugin callback uses, so SASBrowserIdRepo scripts
            // whichever window's context was created last.
            SASBrowserIdRepo.Instance.setBrowserId(bIId);
            myBrowserInstance = bIId;
        }

        public void onPageLoaded() { }

        public bool onBeforeNavigate(string url, ref string redirected)
        { return false; }

        public void onPageLoadError(string error) { }

        public void onPageLoading() { }

        /// <summary>
        /// Always accepts, handing back the same SNSBrowserDownload type, so the naming and
        /// silent-save rules match the SASPlugin window.
        /// </summary>
        public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
            browserDownload = new SNSBrowserDownload(browserDownloadItem);
            return true;
        }

        public void onPageLoadError(string error, string url)
        {
        }

        public void onBrowserTitleChanged(ref string browserTitle) { }

        public void onClose() { }

        public void onPagePopUp(string url, bool isModalWindow) { }

        public void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow) { }

        public void SetConfiguration(ExpandoObject _eo) { }

        public ExpandoObject GetConfiguration() { return null; }
    }
}
