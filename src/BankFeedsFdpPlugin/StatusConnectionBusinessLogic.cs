/*
 * Methods exposed to the status-connection page. The callback stores the page's JSON payload in
 * the shared widget response manager under the StatusConnection slot, and writes a copy to the log
 * directory when widget logging is on. canCloseWidget answers from a native completion check.
 */
using System;
using System.Runtime.InteropServices;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using System.IO;

namespace QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin
{
    [AppShellJSObject("QBDTStatusConnection", PluginId = "StatusConnection")]
    public class StatusConnectionBusinessLogic
    {
        [DllImport("FeaturesBridge.dll", CallingConvention = CallingConvention.StdCall)]

        public static extern string GetLogFileDirectory();
        public void onStatusConnectionWidgetCallBack(int status, string jsonPayload)
        {
            try
            {
                // This runs first, so if the native call throws, the payload is not stored either.
                string logDir = GetLogFileDirectory();

                // (int)FdpWidgetType.StatusConnection is 3, the slot this payload goes under.
                BankFeedsWidgetResponseManager.GetInstance.SetWidgetConnectionResponse((int)FdpWidgetType.StatusConnection, jsonPayload);
                if (BankFeedsFdpUtil.IsWidgetLoggingEnabled())
                {
                    // The file name is appended with no separator, so the directory string must
                    // already end with one. Each callback overwrites the file.
                    System.IO.File.WriteAllText(logDir + "JSonStatusConnectionPayload.dat", jsonPayload);
                }
            }
            catch (Exception eUnexpected)
            {
                TraceMessage.Error("IDX::Exception in onStatusConnectionWidgetCallBack : " + eUnexpected.Message);
            }

        }

        public bool canCloseWidget()
        {
            // Stays true if the native check throws, for example when the DLL cannot be loaded.
            bool retVal = true;
            try
            {
                retVal = QBONLI32.IsAcquireTransactionCompleted();
            }
            catch(Exception eUnexpected)
            {
                TraceMessage.Error("IDX::Exception in canCloseWidget : " + eUnexpected.Message);
            }
            return retVal;
        }
        
     }
}
