using BrowserCore.Interfaces;

namespace SolviRex.SamplePlugin
{
    [QuickBooks.AppShell.AppShellCallback("SamplePlugin")]
    class SamplePluginCallback : IBrowserCallback
    {
        public void onBrowserContextCreated(string bIId)
        {
            SamplePluginNativeBridge.OnBrowserContextCreated(bIId);
        }

        void IBrowserCallback.onPageLoaded()
        {
            //do nothing
        }

        void IBrowserCallback.onPageLoadError(string error)
        {
            //do nothing
        }

        void IBrowserCallback.onPageLoading()
        {
            //do nothing
        }

        public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
            browserDownload = null;
            return false;
        }
    }
}
