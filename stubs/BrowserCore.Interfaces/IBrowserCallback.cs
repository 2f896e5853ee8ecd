// Stand-in for the AppShell host: the browser interfaces that plug-in callbacks implement.
namespace BrowserCore.Interfaces
{
    using System.Dynamic;

    public interface IBrowserCallback
    {
        void onBrowserContextCreated(string bIId);
        void onPageLoading();
        void onPageLoaded();
        bool onBeforeNavigate(string url, ref string redirected);
        void onPageLoadError(string error, string url);
        bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload);
        void onBrowserTitleChanged(ref string browserTitle);
        void onClose();
        void onPagePopUp(string url, bool isModalWindow);
        void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow);
        void SetConfiguration(ExpandoObject _eo);
        ExpandoObject GetConfiguration();
    }

    /// <summary>A file the page asks to download.</summary>
    public partial interface IBrowserDownloadItem
    {
        string OriginalUrl { get; }
        string SuggestedFileName { get; }
    }

    /// <summary>A plug-in's answer to a download: where to save it, and whether to ask the user.</summary>
    public interface IBrowserDownload
    {
        string DownloadFilePath { get; }
        bool SilentDownloadEnable { get; }
    }
}
