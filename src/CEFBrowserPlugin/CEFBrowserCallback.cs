/*
 * Receives browser-engine callbacks for one browser instance and relays many of them to the native
 * host through NativeCallbackForwarder.DispatchNativeEvent, tagged with the instance id and a
 * native callback id. onBrowserContextCreated must run first: it stores both ids, and the relaying
 * handlers send nothing until the callback id is non-empty. Title changes and pre-navigation
 * checks pass data by ref, so the host can rewrite the title or the target URL and, for
 * navigation, cancel it. A pop-up becomes a command string that runs on the browser control's
 * dispatcher thread. The session flag read in SetConfiguration decides whether that string carries
 * the parent id. Most handlers catch and log exceptions rather than rethrowing them.
 */
using BrowserCore.Interfaces;
using ManagedCommon.Utils.Tracing;
using Newtonsoft.Json;
using QuickBooks.AppShell.Plugins.Common;
using QuickBooks.Browser;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Web;

using ManagedCommon.Utils;
using System.Linq;
using static QuickBooks.AppShell.Plugins.Common.NativeCallbackForwarder;
using System.Diagnostics;

namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    /// <summary>
    /// Keyed by the name "CEFBrowserPlugin", the same name the plugin and JS-object attributes use.
    /// </summary>
    [AppShellCallback ("CEFBrowserPlugin")]
    class CEFBrowserCallback : IBrowserCallback
    {
        /// <summary>
        /// Set by onBrowserContextCreated. It identifies this instance in every dispatched event
        /// and in the control lookup for pop-ups.
        /// </summary>
        private String browserInstanceId;
        /// <summary>
        /// Null until onBrowserContextCreated runs. Every relaying handler checks it and does
        /// nothing while it is null or empty.
        /// </summary>
        private String nativeCallbackId;
        private ExpandoObject configuration;
        /// <summary>
        /// SetConfiguration turns this on when PassSessionContext is true. Nothing here sets it
        /// back to false, so a later configuration without the flag leaves it on.
        /// </summary>
        private bool sessionPassing = false;

        /// <summary>
        /// Always accepts the download with a new CEFBrowserDownload and returns true. Only a throw
        /// during construction yields false with a null out value.
        /// </summary>
        public Boolean canDownload (IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
            try
            {
                //Currently use case was handled in C#
                String _Url = browserDownloadItem.OriginalUrl;
                browserDownload = new CEFBrowserDownload (browserDownloadItem);
                return true;
            }
            catch (Exception ex)
            {
                TraceMessage.Error (String.Format ("CEFBrowserPlugin::canDownload exception occurred, message={0}, trace={1}", ex.Message, ex.StackTrace));
                browserDownload = null;
                return false;
            }
        }

        public void onBrowserContextCreated (String bIId)
        {
            this.browserInstanceId = bIId;
            // The callback id comes from QBBrowser for this instance id. If it is null or empty,
            // all event relaying below stays disabled.
            this.nativeCallbackId = QBBrowser.Instance.GetNativeCallbackID (this.browserInstanceId);
        }

        //Multiple callback funcions which will be re-directed to the web view
        public void onPageLoaded ()
        {
            try
            {
                if (!String.IsNullOrEmpty (this.nativeCallbackId))
                {
                    String eventData = String.Empty;
                    // No payload is sent; eventData is an empty variable only because the
                    // dispatcher takes it by ref.
                    NativeCallbackForwarder.DispatchNativeEvent (this.browserInstanceId, this.nativeCallbackId, BrowserEventCode.EV_ON_PAGE_LOAD, ref eventData);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error (String.Format ("CEFBrowserPlugin::onPageLoaded exception occurred, message={0}, trace={1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// The title is round-tripped through the host as JSON so the host can replace it. For
        /// example, "Home" is sent as {"browserTitle":"Home"}, and a reply of
        /// {"browserTitle":"Invoices"} sets the caller's title to "Invoices". An empty reply, a
        /// reply without the key, or any exception leaves the title as it was.
        /// </summary>
        public void onBrowserTitleChanged (ref String browserTitle)
        {
            try
            {
                if (!String.IsNullOrEmpty (this.nativeCallbackId))
                {
                    var jsonObject = new Dictionary<String, String>
                    {
                    { "browserTitle", browserTitle }
                    };
                    String eventData = JsonConvert.SerializeObject (jsonObject);
                    NativeCallbackForwarder.DispatchNativeEvent (this.browserInstanceId, this.nativeCallbackId, BrowserEventCode.EV_ON_BROWSER_TITLE_CHANGE, ref eventData);

                    //data is null then error in recieving
                    if (String.IsNullOrEmpty (eventData))
                    {
                        TraceMessage.Error ("CEFBrowserPlugin::onBrowserTitleChanged returned eventData is not valid");
                        return;
                    }

                    var dictionary = JsonConvert.DeserializeObject<Dictionary<String, String>> (eventData);
                    if (!dictionary.TryGetValue ("browserTitle", out String returnedTitle))
                    {
                        TraceMessage.Error ("CEFBrowserPlugin::onBrowserTitleChanged browserTitle is not returned");
                    }
                    else
                    {
                        browserTitle = returnedTitle;
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error (String.Format ("CEFBrowserPlugin::onBrowserTitleChanged exception occurred, message={0}, trace={1}", ex.Message, ex.StackTrace));
            }
        }

        public void onPageLoadError (String error, string url)
        {
            try
            {
                // The URL and error are only logged here. The host event carries an empty payload,
                // so the host receives neither value.
                TraceMessage.Info (String.Format ("Page loading failed for the page={0}, with error={1}", url, error));
                if (!String.IsNullOrEmpty (this.nativeCallbackId))
                {
                    String eventData = String.Empty;
                    NativeCallbackForwarder.DispatchNativeEvent (this.browserInstanceId, this.nativeCallbackId, BrowserEventCode.EV_ON_PAGE_LOAD_ERROR, ref eventData);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error (String.Format ("CEFBrowserPlugin::onPageLoadError exception occurred, message={0}, trace={1}", ex.Message, ex.StackTrace));
            }
        }

        public void onSaveDesktop ()
        {
            try
            {
                if (!String.IsNullOrEmpty (this.nativeCallbackId))
                {
                    String eventData = String.Empty;
                    NativeCallbackForwarder.DispatchNativeEvent (this.browserInstanceId, this.nativeCallbackId, BrowserEventCode.EV_SAVEDESKTOP, ref eventData);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error (String.Format ("CEFBrowserPlugin::onSaveDesktop exception occurred, message={0}, trace={1}", ex.Message, ex.StackTrace));
            }
        }

        public void onCanCreateShortcut ()
        {
            try
            {
                if (!String.IsNullOrEmpty (this.nativeCallbackId))
                {
                    String eventData = String.Empty;
                    NativeCallbackForwarder.DispatchNativeEvent (this.browserInstanceId, this.nativeCallbackId, BrowserEventCode.EV_CAN_CREATE_SHORTCUT, ref eventData);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error (String.Format ("CEFBrowserPlugin::onCreateShortcut exception occurred, message={0}, trace={1}", ex.Message, ex.StackTrace));
            }
        }

        //this function is called when entitlement change and voucher is issued
        public void onWindowRefresh ()
        {
            try
            {
                if (!String.IsNullOrEmpty (this.nativeCallbackId))
                {
                    String eventData = String.Empty;
                    NativeCallbackForwarder.DispatchNativeEvent (this.browserInstanceId, this.nativeCallbackId, BrowserEventCode.EV_WINDOW_REFRESH, ref eventData);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error (String.Format ("CEFBrowserPlugin::onWindowRefresh exception occurred, message={0}, trace={1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Does nothing: no event is dispatched while a page is loading.
        /// </summary>
        public void onPageLoading ()
        {
            //No use case should break the app flow(HTML will load by default). Customer to change HTML to show progress bar

        }
        //to remove shutdown addin
        public bool onBeforeNavigate (String url, ref String redirected)
        {
            // Navigation is cancelled (true) only when the host answers RET_SHUTDOWN. Any other
            // result, an empty callback id or an exception lets it proceed.
            bool SkipNavigationOrNot = false;

            try
            {
                //used for strict mode
                //dispatch the event only for top window; if it is iFrame(i.e. not top window) then return false.
                //Currently the browserCallback object is identical for both the top level as well as iFrames, but to treat it as
                //root window, we are checking the id of the browser instance id

                if (!String.IsNullOrEmpty (this.nativeCallbackId))
                {
                    String redirectedUrl = url;
                    if (NativeCallbackForwarder.DispatchNativeEvent (this.browserInstanceId, this.nativeCallbackId, BrowserEventCode.EV_BEFORE_NAVIGATE, ref redirectedUrl) == NativeCallbackReturnCode.RET_SHUTDOWN)
                    {
                        SkipNavigationOrNot = true;
                    }
                    // Hands back whatever URL the host left in the ref argument, which may be
                    // unchanged. When the callback id is empty this line is skipped and redirected
                    // keeps the caller's value.
                    redirected = redirectedUrl;
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error (String.Format ("CEFBrowserPlugin::onBeforeNavigate exception occurred, message={0}, trace={1}", ex.Message, ex.StackTrace));
            }
            return SkipNavigationOrNot;
        }

        public void onClose ()
        {
            try
            {
                if (!String.IsNullOrEmpty (this.nativeCallbackId))
                {
                    String eventData = String.Empty;
                    NativeCallbackForwarder.DispatchNativeEvent (this.browserInstanceId, this.nativeCallbackId, BrowserEventCode.EV_ON_CLOSE, ref eventData);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error (String.Format ("CEFBrowserPlugin::onClose exception occurred, message={0}, trace={1}", ex.Message, ex.StackTrace));
            }
        }

        public void onPagePopUp(String url, Boolean isModalWindow)
        {
            try
            {
                // If no control is registered for this instance, nothing opens and nothing is
                // logged.
                var control = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                if(control!=null)
                {
                    // Dispatcher.Invoke runs the block synchronously on the control's UI thread,
                    // so this call waits until the command has been issued.
                    control.Dispatcher.Invoke(() =>
                    {
                        string cmd;
                        string modalValue = isModalWindow ? "&modal=y" : string.Empty;
                        // Escaping keeps characters such as ?, & and = in the pop-up URL from
                        // splitting the command's query. For example, "a b?x=1" becomes
                        // "a%20b%3Fx%3D1", and a null URL becomes empty.
                        string encodedUrl = Uri.EscapeDataString(url ?? string.Empty);
                        // Example with instance id B1 and a modal pop-up: with session passing the
                        // command is
                        // "qbw:browser?url=...&type=AppShellBrowser&ParentBID=B1&modal=y",
                        // otherwise it is "qbw:browser?url=...&type=AppShellBrowser&modal=y".
                        if (sessionPassing)
                        {
                            cmd = string.Format("qbw:browser?url={0}&type=AppShellBrowser&{1}={2}{3}", encodedUrl, "ParentBID", browserInstanceId, modalValue);
                        }
                        else
                        {
                            cmd = $"qbw:browser?url={encodedUrl}&type=AppShellBrowser{modalValue}";
                        }
                        var proxy = new ProxyToQb();
                        proxy.ExecQBCommand(String.Format(cmd, url, browserInstanceId), isModalWindow);
                    });                   
                }
                
            }
            catch (Exception ex)
            {
                TraceMessage.Error(String.Format("CEFBrowserPlugin::onPagePopUp exception occurred, url={0}, message={1}, trace={2}", url, ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// url appears only in the error log. The command and the modal flag go straight to
        /// Featuresbridge.
        /// </summary>
        public void ProcessCustomQBCommand(String url, String qbCmd, bool bModalWindow)
        {
            try
            {
                Featuresbridge.ProcessCustomBrowserCommand(qbCmd, bModalWindow);
            }
            catch (Exception ex)
            {
                TraceMessage.Error(String.Format("CEFBrowserPlugin::onPagePopUp exception occurred, url={0}, message={1}", url, ex.Message));
            }
        }

        /// <summary>
        /// The configuration is stored before parsing, so GetConfiguration returns it even when the
        /// flag lookup fails.
        /// </summary>
        public void SetConfiguration (ExpandoObject configuration)
        {
            this.configuration = configuration;

            try
            {
                // The key is matched ignoring case. If it is absent, FirstOrDefault yields a pair
                // with a null value, the bool cast throws, and the error is logged with
                // sessionPassing unchanged. A non-bool value such as the string "y" also fails the
                // cast.
                KeyValuePair<String, Object> kvp = configuration.FirstOrDefault (x => string.Equals (x.Key, "PassSessionContext", StringComparison.OrdinalIgnoreCase));
                if ((bool)kvp.Value) sessionPassing = true;
            }
            catch (Exception ex)
            {
                TraceMessage.Error (String.Format ("CEFBrowserPlugin::SetConfiguration exception occurred, message={0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns the object last passed to SetConfiguration, or null before any call.
        /// </summary>
        public ExpandoObject GetConfiguration ()
        {
            return this.configuration;
        }

    }
}
