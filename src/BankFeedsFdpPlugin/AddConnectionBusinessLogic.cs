/*
 * Receives the add-connection widget's result from the page as the QBDTAddConnection script
 * object. A success status stores the JSON payload with BankFeedsWidgetResponseManager under the
 * AddConnection widget type. Any other status only sends the payload to tracking. When host widget
 * logging is on, the payload is also written to a file in the native log directory, and the file
 * is named by the outcome.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using QuickBooks.AppShell.Plugins.Common;
using ManagedCommon.Utils.Tracing;
using ManagedCommon.Utils;
using QuickBooks.Browser;
using QuickBooks.Browser.Utils;

namespace QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin
{
  [AppShellJSObject("QBDTAddConnection", PluginId = "AddConnection")]
  public class AddConnectionBusinessLogic
  {
    [DllImport("FeaturesBridge.dll")]
    public static extern string GetLogFileDirectory();

    public void onAddConnectionWidgetCallBack(int status, string jsonPayload)
    {
      try
      {
        string addConnectionJSonFileName = "JSonAddConnectionErrorPayload.dat";
        // Only statusSuccess takes the success path. Every other value keeps the error file name
        // and is tracked.
        if (status == BankFeedsFdpConstants.statusSuccess)
        {
          addConnectionJSonFileName = "JSonAddConnectionSuccessPayload.dat";
          BankFeedsWidgetResponseManager.GetInstance.SetWidgetConnectionResponse(Convert.ToInt32(FdpWidgetType.AddConnection), jsonPayload);
        }
        else
        {
          Helper.TrackingToSplunkAndDataLake("IDXComposableAPIs - AddConnection error. Json: " + jsonPayload, "", "", "");
        }
        /* Added this if condition due to VAC failure on making file path dynamic. 
         * This flag only needed to turned on for testing purpose on developers machine.*/
        if (BankFeedsFdpUtil.IsWidgetLoggingEnabled())
        {
          // The file name is appended directly to the returned directory, so that string must end
          // in a separator. An existing file is overwritten.
          File.WriteAllText(GetLogFileDirectory() + addConnectionJSonFileName, jsonPayload);
        }
      }
      catch (Exception ex)
      {
        // Failures are traced and swallowed, so the page gets no error back.
        TraceMessage.Error($"IDX::Exception in onAddConnectionWidgetCallBack : {ex.Message}");
      }
    }
  }
}
