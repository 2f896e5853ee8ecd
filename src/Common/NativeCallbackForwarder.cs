/*
 * Forwards browser events to native code. DispatchNativeEvent looks up the browser control for an
 * instance id, runs CallNativeBrowserProc synchronously on that control's dispatcher thread, and
 * writes back any event data the native side changed. CallNativeBrowserProc wraps the bridge
 * export and turns an exception into a logged default. Both methods answer RET_CONTINUE whenever
 * the call can't be made or throws.
 */
using ManagedCommon.Utils.Tracing;
using QuickBooks.Browser;
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace QuickBooks.AppShell.Plugins.Common
{
    class NativeCallbackForwarder
    {
        /// <summary>
        /// Values cross to native code as plain ints numbered upward from 1, so EV_ON_PAGE_LOAD is
        /// 1 and EV_CAN_CREATE_SHORTCUT is 9. Reordering or inserting members shifts every later
        /// code.
        /// </summary>
        public enum BrowserEventCode
        {
            EV_ON_PAGE_LOAD = 1,
            EV_ON_PAGE_LOAD_ERROR,
            EV_CAN_CLOSE,
            EV_ON_CLOSE,
            EV_ON_BROWSER_TITLE_CHANGE,
            EV_SAVEDESKTOP,
            EV_WINDOW_REFRESH,
            EV_BEFORE_NAVIGATE,
            EV_CAN_CREATE_SHORTCUT,
        }

        /// <summary>
        /// RET_SHUTDOWN and RET_TRUE share the value 2, so a returned 2 means whichever of the two
        /// the event calls for.
        /// </summary>
        public enum NativeCallbackReturnCode
        {
            RET_CONTINUE = 1,
            RET_SHUTDOWN = 2,
            RET_TRUE = 2,
            RET_FALSE = 3,
        }

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern int BrowserEventForwarder(int eventType, ref string eventData, string caller);

        internal static NativeCallbackReturnCode CallNativeBrowserProc(BrowserEventCode eventType, ref String eventData, string nativeCallbackId)
        {
            // This is the answer when the export throws, for example when the DLL or the entry
            // point can't be found.
            NativeCallbackReturnCode response = NativeCallbackReturnCode.RET_CONTINUE;
            try
            {
                // The native int is cast without a range check, so an unknown code passes through
                // as an unnamed enum value.
                response = (NativeCallbackReturnCode)BrowserEventForwarder((int)eventType, ref eventData, caller: nativeCallbackId);               
            }
            catch(Exception ex)
            {
                TraceMessage.Error(string.Format("CEFBrowserNativeBridge: CallNativeBrowserProc Exception occurred, eventType={0} trace={1}", eventType, ex.ToString()));
            }

            return response;
        }

        internal static NativeCallbackReturnCode DispatchNativeEvent(string browserInstanceId, string nativeCallbackId, BrowserEventCode eventCode, ref string eventData)
        {
            NativeCallbackReturnCode response = NativeCallbackReturnCode.RET_CONTINUE;
            string responseData;

            try
            {
                if (!string.IsNullOrEmpty(nativeCallbackId) && !string.IsNullOrEmpty(browserInstanceId))
                {
                    // If no control matches the id, the null-conditional yields a null dispatcher
                    // and the native call is skipped.
                    var browserdispatcher = QBBrowser.Instance.GetBrowserControl(browserInstanceId)?.Dispatcher;
                    if (browserdispatcher != null)
                    {
                        // A lambda can't capture a ref parameter, so the data goes through a local
                        // that is copied back after the call.
                        responseData = eventData;
                        // Invoke blocks until the delegate has run on the control's thread, so
                        // response and responseData are final once it returns.
                        browserdispatcher.Invoke(() =>
                        {
                            try
                            {
                                response = CallNativeBrowserProc(eventCode, ref responseData, nativeCallbackId);
                            }
                            catch (Exception ex)
                            {
                                TraceMessage.Error($"AppShellV2:DispatchNativeEvent::Dispatcher Exception occurred, trace={ex.ToString()}");
                            }
                            
                        });
                        eventData = responseData;
                    }
                }
            }
            catch(Exception ex)
            {
                TraceMessage.Error($"AppShellV2:DispatchNativeEvent::Dispatcher Exception occurred, trace={ex.ToString()}, innerEx={ex.InnerException?.ToString()}");
            }

            return response;
        }

    }
}
