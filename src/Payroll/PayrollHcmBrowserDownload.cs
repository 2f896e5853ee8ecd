using BrowserCore.Interfaces;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    /// <summary>
    /// Browser download for QuickBooks Desktop Plugins
    /// </summary>
    class PayrollHcmBrowserDownload : IBrowserDownload
    {
        private IBrowserDownloadItem _BrowserDownloadItem;

        public PayrollHcmBrowserDownload(IBrowserDownloadItem browserDownloadItem)
        {
            _BrowserDownloadItem = browserDownloadItem;
        }

        /// <summary>
        /// Returns the file path of the file to be downloaded.
        /// </summary>
        /// <returns>File path of the file to be downloaded. If this property returns NULL F7 browserclient's download manager will ask the user for the file name.</returns>
        public string DownloadFilePath
        {
            // Always returns an empty string, not null.
            get { return string.Empty; }
        }

        /// <summary>
        /// Returns true if the plugin doesnot want any download dialog appears at any point of time.
        /// </summary>
        public bool SilentDownloadEnable
        {
            // Always false, so download dialogs are never suppressed for this plugin.
            get { return false; }
        }

    }
}
