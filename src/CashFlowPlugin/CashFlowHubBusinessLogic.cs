/*
 * Serves cash-flow requests by running work on a browser control's UI thread and calling native
 * functions in QBONLI32.DLL. SDK requests are executed on the dispatcher and their XML response is
 * converted to JSON. A JSON list of list IDs is enriched with record numbers from an inherited
 * lookup. Direct-connect accounts are refreshed, with a native reset scheduled three seconds
 * later, or listed through a native call that fills a string.
 */
using System;
using Newtonsoft.Json;
using System.Xml;
using ManagedCommon.Utils.Tracing;
using QuickBooks.AppShell.Plugins.Common;
using System.Threading.Tasks;
using QuickBooks.Browser;
using System.Windows.Controls;
using System.Runtime.InteropServices;

namespace QuickBooks.AppShell.Plugins.CashFlowPlugin
{
    /// <summary>
    /// Matches the JSON array passed to GetInternalRecNumListIDForCOAList: listId is read from the
    /// input, and coaRecNum is filled in before the array is serialized back.
    /// </summary>
    internal class SdkListofListIdToRecNum
    {
        [JsonProperty("listId")]
        public string ListId
        {
            get; set;
        }

        [JsonProperty("coaRecNum")]
        public string CoaRecNum
        {
            get; set;
        }
    }

    /// <summary>
    /// Derives from CommonBusinessLogic, which supplies GetInternalRecNumFromListIDForCOA.
    /// </summary>
    [AppShellJSObject("CFNative", PluginId = "CFPlugin")]
    class CFBusinessLogic : CommonBusinessLogic
    {
        /// <summary>
        /// These native entry points use the cdecl convention. With no CharSet given, their strings
        /// marshal as ANSI.
        /// </summary>
        [DllImport("QBONLI32.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern int QBOLBCenter_ExecuteCmd(string strCmd, ref stXML data);

        [DllImport("QBONLI32.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern int QBOLBCenter_RefreshDirectConnect(string bankName, string recId);

        [DllImport("QBONLI32.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern void QBOLBCenter_Reset();

        /// <summary>
        /// The ref parameter lets the native side replace the string, which
        /// GetDirectConnectAccountsDetail then returns.
        /// </summary>
        [DllImport("QBONLI32.DLL", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetAllDirectConnectAccounts(ref string jsonString);

        public string ExecuteSDKRequest(string browserInstanceId, string pluginName, string pluginId, string requestString)
        {
            string response = string.Empty;
            try
            {
                // If browserInstanceId is empty, no control is found, or any of the three request
                // strings is empty, the result is string.Empty.
                if (!String.IsNullOrEmpty(browserInstanceId))
                {
                    UserControl control = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                    if (control != null)
                    {
                        // Invoke runs the lambda synchronously on the UI thread, so response is
                        // final by the time the method returns.
                        control.Dispatcher.Invoke(() =>
                         {
                             if (!String.IsNullOrEmpty(requestString) && !String.IsNullOrEmpty(pluginId) && !String.IsNullOrEmpty(pluginName))
                             {
                                 response = QBSDKUtility.ExecuteSDKRequest(pluginId, pluginName, requestString);
                                 if (String.IsNullOrEmpty(response))
                                 {
                                     TraceMessage.Error("CashFlowHub::CashFlowExecuteSDKRequest -- Null or empty respone from SDK for Request Str: " + requestString);
                                     // This return exits only the lambda. The method then returns
                                     // the null or empty SDK result as it stands.
                                     return;
                                 }
                                 XmlDocument response_doc = new XmlDocument();
                                 response_doc.LoadXml(response);
                                 // Json.NET turns the XML document into JSON. For example,
                                 // <A><B>1</B></A> becomes {"A":{"B":"1"}}.
                                 response = Newtonsoft.Json.JsonConvert.SerializeObject(response_doc);
                             }
                         });
                    }
                }
            }
            catch (Exception e)
            {
                // If LoadXml throws, response already holds the raw SDK text, so that unconverted
                // XML is what gets returned.
                TraceMessage.Error("CashFlowHub::CashFlowExecuteSDKRequest - Error while executing SDK request" + e.ToString());
            }

            return response;
        }

        public string GetInternalRecNumListIDForCOAList(string listofSDKListIds)
        {
            try
            {
                // For example, [{"listId":"X"}] comes back as
                // [{"listId":"X","coaRecNum":"<looked-up value>"}]. JSON that parses to null makes
                // the loop throw, and the method returns String.Empty.
                var objects = JsonConvert.DeserializeObject<SdkListofListIdToRecNum[]>(listofSDKListIds);

                foreach (SdkListofListIdToRecNum so in objects)
                {
                    so.CoaRecNum = GetInternalRecNumFromListIDForCOA(so.ListId);
                }

                return JsonConvert.SerializeObject(objects);
            }
            catch (Exception e)
            {
                TraceMessage.Error("CashFlowHub::GetInternalRecNumListIDForCOAList - Error while converting list id to recNum" + e.ToString());
            }

            return String.Empty;
        }

        /// <summary>
        /// Returns 0 when no control matches. There is no try/catch, so exceptions from the lookup
        /// or native call reach the caller.
        /// </summary>
        public int RefreshDirectConnect(string browserInstanceId, string bankName, string recId)
        {
            int res = 0;
            UserControl control = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
            if (control != null)
            {
                control.Dispatcher.Invoke(() =>
                {
                    res = QBOLBCenter_RefreshDirectConnect(bankName, recId);
                    // The reset runs on a thread-pool thread about 3000 ms later. By then this
                    // method has normally already returned res.
                    Task.Delay(3000).ContinueWith(t =>
                    {
                        QBOLBCenter_Reset();
                    });
                });
            }

            return res;
        }

        public string GetDirectConnectAccountsDetail(string browserInstanceId)
        {
            try
            {
                string response = string.Empty;

                UserControl control = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                if (control != null)
                {
                    control.Dispatcher.Invoke(() =>
                    {
                        // response starts as string.Empty and stays empty if no control is found.
                        GetAllDirectConnectAccounts(ref response);
                    });
                }

                return response;
            }
            catch (Exception e)
            {
                TraceMessage.Error("CashFlowHub::GetDirectConnectAccountsDetail - Error while fetching direct connect accounts detail" + e.ToString());
            }

            return String.Empty;

        }

        public string GetCFHPluginVersion()
        {
            // Returns the constant from CFDefaults without any runtime lookup.
            return CFDefaults.CFPLUGIN_PLUGIN_VERSION;
        }
    }
}
