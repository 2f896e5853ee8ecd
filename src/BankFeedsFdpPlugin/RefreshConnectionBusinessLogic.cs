/*
 * Receives refresh-connection widget results as the QBDTRefreshConnection script object. Each
 * payload is stored under the RefreshConnection widget type regardless of status. It is also
 * written to the native log directory when widget logging is enabled.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;

namespace QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin
{
    [AppShellJSObject("QBDTRefreshConnection", PluginId = "RefreshConnection")]
    public class RefreshConnectionBusinessLogic
    {
        [DllImport("FeaturesBridge.dll")]
        public static extern string GetLogFileDirectory();
        public void onRefreshConnectionWidgetCallBack(int status, string jsonPayload)
        {
            try
            {
                // The directory is fetched first, so a failure there also skips storing the
                // payload. All exceptions are traced and swallowed.
                String fileName = GetLogFileDirectory();
                BankFeedsWidgetResponseManager.GetInstance.SetWidgetConnectionResponse(Convert.ToInt32(FdpWidgetType.RefreshConnection), jsonPayload);
                if (BankFeedsFdpUtil.IsWidgetLoggingEnabled())
                {
                    File.WriteAllText(fileName + "JSonRefreshConnectionPayload.dat", jsonPayload);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error($"IDX::Exception in onRefreshConnectionWidgetCallBack : {ex.Message}");
            }
        }
    }
}
