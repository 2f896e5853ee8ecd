namespace AppShellHost
{
    using System;
    using BrowserCore.Interfaces;

    /// <summary>A file that the page asks to download, as the AppShell offers it to the window's callback.</summary>
    public class DownloadItem : IBrowserDownloadItem
    {
        public DownloadItem(string url)
        {
            OriginalUrl = url;
        }

        public string OriginalUrl { get; }

        public string SuggestedFileName
        {
            get
            {
                string path = new Uri(OriginalUrl).AbsolutePath;
                return path.Substring(path.LastIndexOf('/') + 1);
            }
        }
    }
}
