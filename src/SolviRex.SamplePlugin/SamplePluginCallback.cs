/*
 * Links a browser to the "SamplePlugin" shell callback, with real work only when a browser context
 * is created: the instance id goes to SamplePluginNativeBridge. Every other hook does nothing or
 * returns a refusal.
 */
using System.Dynamic;
using BrowserCore.Interfaces;

namespace SolviRex.SamplePlugin
{
    [QuickBooks.AppShell.AppShellCallback("SamplePlugin")]
    class SamplePluginCallback : IBrowserCallback
    {
        public void onBrowserContextCreated(string bIId)
        {
            // The id is passed through unchanged, with no null or empty check here.
            SamplePluginNativeBridge.OnBrowserContextCreated(bIId);
        }

        void IBrowserCallback.onPageLoaded()
        {
            //do nothing
        }

        bool IBrowserCallback.onBeforeNavigate(string url, ref string redirected)
        {
            // Since redirected is a ref parameter, returning false leaves the caller's value
            // untouched.
            return false; // emty
        }

        void IBrowserCallback.onPageLoadError(string error, string url)
        {
            //do nothing
        }

        void IBrowserCallback.onPageLoading()
        {
            //do nothing
        }

        public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
            // C# requires an out parameter to be assigned, so null is set alongside the false
            // result.
            browserDownload = null;
            return false;
        }

        public void onBrowserTitleChanged(ref string browserTitle)
        {
        }

        public void onClose()
        {
        }

        public void onPagePopUp(string url, bool isModalWindow)
        {
        }

        public void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow)
        {
        }

        public void SetConfiguration(ExpandoObject _eo)
        {
        }

        public ExpandoObject GetConfiguration()
        {
            // SetConfiguration drops its argument, so no configuration round-trips through this
            // class.
            return null;
        }
    }
}
