/*
 * Download handle that canDownload returns: it reports an empty file path and starts with silent
 * download off, which callers may switch through the setter.
 */
using BrowserCore.Interfaces;
using System;
using System.Dynamic;
using ManagedCommon.Utils.Tracing;

namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    class CEFBrowserDownload : IBrowserDownload
    {
        public String DownloadFilePath
        {
            get { return string.Empty; }
        }
        public Boolean SilentDownloadEnable { get; set; }

        public CEFBrowserDownload (IBrowserDownloadItem downloadItem)
        {
            this.SilentDownloadEnable = false;
        }
    }
}
