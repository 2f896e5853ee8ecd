/*
 * Receives results from the manage-connection widget as the QBDTManageConnection script object.
 * Every callback, whatever its status, stores the payload under the ManageConnection widget type.
 * If widget logging is enabled, it also writes the payload to a file in the native log directory.
 * openExternalBrowser stores a provider id under the same widget type. Exceptions are traced and
 * never returned to the page.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;

namespace QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin
{
    [AppShellJSObject("QBDTManageConnection", PluginId = "ManageConnection")]
    class ManageConnectionBusinessLogic
    {
        [DllImport("FeaturesBridge.dll")]
        public static extern string GetLogFileDirectory();
        /// <summary>
        /// status is not examined, so error payloads are stored the same way as successful ones.
        /// </summary>
        public void onManageConnectionWidgetCallBack(int status, string jsonPayload)
        {
            try
            {
                // The directory is fetched before the payload is stored, so if this native call
                // throws, the payload is never stored.
                String fileName = GetLogFileDirectory();
                BankFeedsWidgetResponseManager.GetInstance.SetWidgetConnectionResponse(Convert.ToInt32(FdpWidgetType.ManageConnection), jsonPayload);
                if (BankFeedsFdpUtil.IsWidgetLoggingEnabled())
                {
                    File.WriteAllText(fileName + "JSonManageConnectionPayload.dat", jsonPayload);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error($"IDX::Exception in onManageConnectionWidgetCallBack : {ex.Message}");
            }
        }

        public void openExternalBrowser(string providerID)
        {
            try
            {
                // Convert.ToInt32 turns the enum member into its numeric value, which is the key
                // the response manager expects.
                BankFeedsWidgetResponseManager.GetInstance.SetExtenalBrowserProviderId(Convert.ToInt32(FdpWidgetType.ManageConnection), providerID);
                
            }
            catch (Exception ex)
            {
                TraceMessage.Error($"IDX::Exception in openExternalBrowser : {ex.Message}");
            }
        }
    }
}
