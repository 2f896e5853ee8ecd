/*
 * Connects the approval task-manager web page to native QuickBooks calls. Each public method takes
 * a browser instance id and looks up that browser's control. It then runs the native call through
 * the control's Dispatcher, so the call executes on that control's UI thread. Results come back
 * through locals captured by the lambda, which Dispatcher.Invoke fills before it returns. Approve
 * and reject requests arrive as JSON text, and auto-rejected items arrive as an object array. Most
 * methods catch exceptions, log them with TraceMessage and return a default: empty string, -1 or
 * false. The same default comes back when no control is found.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ManagedCommon.Utils.Tracing;
using Newtonsoft.Json;
using ManagedCommon.Utils;
using QuickBooks.AppShell.Plugins.Common;
using QuickBooks.Browser;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;

namespace QuickBooks.AppShell.Plugins.TaskManagerPlugin
{
    /// <summary>
    /// The attribute uses the same plugin id as TaskManagerPlugin and TaskManagerPluginCallback,
    /// and names the object "TaskManagerNative".
    /// </summary>
    [AppShellJSObject("TaskManagerNative", PluginId = "qbdt-approval-taskmanager-ui")]
    public class TaskManagerBusinessLogic
    {
        /// <summary>
        /// These are top-level property names read from the approve and reject request JSON;
        /// SelectToken treats each one as a one-step path.
        /// </summary>
        public string txnIdKey = "txnId";
        public string tViewKey = "entityType";
        public string commentsKey = "comments";

        /// <summary>
        /// Returns the native user list string, or an empty string when no browser control exists
        /// for the id or the call throws.
        /// </summary>
        public string getUsersList(string browserInstanceId)
        {
            string userList = string.Empty;
            try
            {
                UserControl userControl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                if (userControl != null)
                {
                    userControl.Dispatcher.Invoke((Action)(() =>
                    {
                        userList = TaskManagerProxyToQB.GetUserList();
                    }));
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("QBDTApprovals:TaskManagerBusinessLogic::getUserList - Exception:" + ex.Message);
            }

            return userList;
        }

        /// <summary>
        /// Follows the same flow as getUsersList but asks the native side for approvers.
        /// </summary>
        public string getApproversList(string browserInstanceId)
        {
            string userList = string.Empty;
            try
            {
                UserControl userControl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                if (userControl != null)
                {
                    userControl.Dispatcher.Invoke((Action)(() =>
                    {
                        userList = TaskManagerProxyToQB.GetApproversList();
                    }));
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("QBDTApprovals:TaskManagerBusinessLogic::getUserList - Exception:" + ex.Message);
            }

            return userList;
        }

        /// <summary>
        /// Gets the realm id from ProxyToQb on the control's UI thread; returns an empty string on
        /// failure or when the control is missing.
        /// </summary>
        public string getRealmID(string browserInstanceId)
        {
            string realmId = string.Empty;
            try
            {
                UserControl userControl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                if (userControl != null)
                {
                    userControl.Dispatcher.Invoke((Action)(() =>
                    {
                        ProxyToQb proxy = new ProxyToQb();
                        realmId = proxy.GetIUSRealmId();
                    }));
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("QBDTApprovals:TaskManagerBusinessLogic::getRealmID - Exception:" + ex.Message);
            }

            return realmId;
        }

        /// <summary>
        /// Approves one transaction described by JSON such as
        /// {"txnId":12,"entityType":5,"comments":"ok"}. Returns the native status code, or -1 when
        /// no control is found or the native call throws.
        /// </summary>
        public int approveTxn(string browserInstanceId, string requestBody)
        {
            // Parsing and the casts below run before the try block, so malformed JSON, or a value
            // that will not convert to int, throws to the caller rather than yielding -1.
            JObject jObject = JObject.Parse(requestBody);

            int txnId = (int) jObject.SelectToken(txnIdKey);
            int tView = (int) jObject.SelectToken(tViewKey);
            string comments = (string) jObject.SelectToken(commentsKey);

            int statusCode = -1;

            try
            {
                UserControl userControl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                if (userControl != null)
                {
                    // Invoke is synchronous, so statusCode holds the native result by the time it
                    // is returned.
                    userControl.Dispatcher.Invoke((Action)(() =>
                    {
                        statusCode = TaskManagerProxyToQB.ApproveTxn(txnId, tView, comments);
                    }));
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("QBDTApprovals:TaskManagerBusinessLogic::ApproveTxn - Exception:" + ex.Message);
            }

            return statusCode;
        }

        /// <summary>
        /// Mirrors approveTxn but calls the native reject entry point, using the same JSON fields
        /// and the same -1 default.
        /// </summary>
        public int rejectTxn(string browserInstanceId, string requestBody)
        {
            JObject jObject = JObject.Parse(requestBody);

            int txnId = (int) jObject.SelectToken(txnIdKey);
            int tView = (int) jObject.SelectToken(tViewKey);
            string comments = (string) jObject.SelectToken(commentsKey);

            int statusCode = -1;

            try
            {
                UserControl userControl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                if (userControl != null)
                {
                    userControl.Dispatcher.Invoke((Action)(() =>
                    {
                        statusCode = TaskManagerProxyToQB.RejectTxn(txnId, tView, comments);
                    }));
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("QBDTApprovals:TaskManagerBusinessLogic::ApproveTxn - Exception:" + ex.Message);
            }

            return statusCode;
        }

        /// <summary>
        /// Calls the native check directly on the calling thread, with no Dispatcher hop; any
        /// exception yields false.
        /// </summary>
        public bool isAdminUser(string browserInstanceId)
        {
            bool isAdminUser = false;

            try
            {
                isAdminUser = TaskManagerProxyToQB.IsAdminUser();
            }
            catch (Exception e)
            {
                TraceMessage.Error("QBDTApprovals:TaskManagerBusinessLogic.isAdminUser() - Error some problem occured" + e.ToString());
            }

            return isAdminUser;
        }

        /// <summary>
        /// Hands the command string to CommonBusinessLogic.ExecuteQBCommand and only logs failures,
        /// so the caller gets no result back.
        /// </summary>
        public void openTransaction(string browserInstanceId, string cmd)
        {
            CommonBusinessLogic cb = new CommonBusinessLogic();
            try
            {
                cb.ExecuteQBCommand(browserInstanceId, true, cmd);
            }
            catch(Exception e)
            {
                TraceMessage.Error("QBDTApprovals:TaskManagerBusinessLogic.openTransaction() - Error some problem occured" + e.ToString());
            }
        }

        /// <summary>
        /// Reads the auth id cookie through TaskManagerPluginInstance on the control's UI thread.
        /// There is no try block here, so exceptions from the control lookup or from Invoke reach
        /// the caller.
        /// </summary>
        public string getAuthID(string browserInstanceId)
        {
            string authID = string.Empty;
            UserControl userControl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
            if (userControl != null)
            {
                userControl.Dispatcher.Invoke((Action)(() =>
                {
                    authID = TaskManagerPluginInstance.getAuthID();
                }));
            }
            return authID;
        }

        public string getCompanyFileGuid(string browserInstanceId)
        {
            string companyGuid = string.Empty;
            try
            {
                UserControl userControl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                if (userControl != null)
                {
                    userControl.Dispatcher.Invoke((Action)(() =>
                    {
                        // The native side writes a pointer to an ANSI string it allocated. That
                        // string must be copied into a managed string before DeleteString releases
                        // it, and both steps are skipped when the pointer stays zero.
                        IntPtr companyGuidPtr = IntPtr.Zero;
                        TaskManagerProxyToQB.GetCompanyGuid(ref companyGuidPtr);
                        if (companyGuidPtr != IntPtr.Zero)
                        {
                            companyGuid = Marshal.PtrToStringAnsi(companyGuidPtr);
                            TaskManagerProxyToQB.DeleteString(companyGuidPtr);
                        }
                    }));
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("Get Company GUID failed. Error:" + e.ToString());
            }

            return companyGuid;
        }

        public string getQBVersion(string browserInstanceId)
        {
            string QBVersion = string.Empty;

            try
            {
                UserControl userControl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                if (userControl != null)
                {
                    userControl.Dispatcher.Invoke((Action)(() =>
                    {
                        QBVersion = TaskManagerProxyToQB.GetQBVersionAsJSON();
                    }));
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("QBDTApprovals: TaskManagerBusinessLogic.GetQBVersion() caught exception :" + ex.Message);
            }
            return QBVersion;
        }

        /// <summary>
        /// Returns the first event-trail entry for a transaction as JSON, with its timestamp
        /// rewritten for display. Returns an empty string when there is no entry or anything fails.
        /// </summary>
        public string getApprovalComments(string browserInstanceId, string txnId)
        {
            string approvalData = string.Empty;
            string lastEventTrailData = string.Empty;
            // This parse runs outside the try block, so a non-numeric txnId throws to the caller.
            long txnIDtype = long.Parse(txnId);
            try
            {
                UserControl userControl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                if (userControl != null)
                {
                    userControl.Dispatcher.Invoke((Action)(() =>
                    {
                        approvalData = TaskManagerProxyToQB.GetApprovalData(txnIDtype);
                    }));
                }

                // Deserialization runs off the UI thread. A null EventTrailData array or a parse
                // error lands in the catch and leaves the result empty.
                EventTrailRootData eventTrails = JsonConvert.DeserializeObject<EventTrailRootData>(approvalData);
                if (eventTrails != null && eventTrails.EventTrailData.Length > 0)
                {
                    // The stored timestamp is read as UTC in the form yyyyMMddHHmmss.fff,
                    // converted to local time and shown as "MMM dd, yyyy | hh:mm tt". For example,
                    // 14:30:00.000 UTC appears as 08:00 PM in a UTC+5:30 zone, with invariant
                    // month and AM/PM names.
                    DateTime dt = DateTime.SpecifyKind(DateTime.ParseExact(eventTrails.EventTrailData[0].TimeStamp, "yyyyMMddHHmmss.fff", System.Globalization.CultureInfo.InvariantCulture), System.DateTimeKind.Utc);
                    eventTrails.EventTrailData[0].TimeStamp = dt.ToLocalTime().ToString("MMM dd, yyyy | hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);
                    // Only the entry at index 0 is returned; its properties serialize under their
                    // JsonProperty names, so Action_taken appears as "Action".
                    lastEventTrailData = JsonConvert.SerializeObject(eventTrails.EventTrailData[0]);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("QBDTApprovals: TaskManagerBusinessLogic.getApprovalComments() caught exception :" + ex.Message);
            }
            return lastEventTrailData;
        }

        /// <summary>
        /// Syncs each auto-rejected item to the native side. Returns true only if at least one
        /// native call ran and none has failed so far; an empty array or a missing browser control
        /// returns false.
        /// </summary>
        public bool syncAutoRejectedData(string browserInstanceId, object[] requestBody)
        {
            bool DataSynced = false;
            bool syncFailed = false;

            try
            {
                foreach (var data in requestBody)
                {
                    int txnId = 0;
                    int tView = -1;

                    // Each element is round-tripped through JSON into a dictionary so it can be
                    // read by key whatever its runtime type. A missing txnId or txnType key throws
                    // KeyNotFoundException, which ends the whole loop in the catch.
                    string obj = JsonConvert.SerializeObject(data);
                    Dictionary<string, object> jdata = JsonConvert.DeserializeObject<Dictionary<string, object>>(obj);

                    string txnIdString = jdata["txnId"].ToString();

                    string rawTxnType = jdata["txnType"].ToString();
                    // "Purchase Order" maps to view 17 and "Bill" to 9; any other type keeps -1
                    // and is still sent.
                    if (rawTxnType == "Purchase Order")
                    {
                        tView = 17;
                    }
                    else if (rawTxnType == "Bill")
                    {
                        tView = 9;
                    }

                    // A txnId that is not an int is only logged, and the item is still sent with
                    // txnId 0.
                    if (!int.TryParse(txnIdString, out txnId))
                    {
                        TraceMessage.Error($"QBDTApprovals:TaskManagerBusinessLogic::syncAutoRejectedData - failed in converting txnId to Long");
                    }

                    UserControl userControl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                    if (userControl != null)
                    {
                        userControl.Dispatcher.Invoke((Action)(() =>
                        {
                            // syncFailed is sticky. With native results true, false, true,
                            // DataSynced goes true, false, false, so one failure makes the whole
                            // call return false.
                            syncFailed |= !TaskManagerProxyToQB.syncAutoRejectedData(txnId, tView);
                            DataSynced = !syncFailed;
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("QBDTApprovals:TaskManagerBusinessLogic::syncAutoRejectedData - Exception:" + ex.Message);
            }
            
            return DataSynced;
        }
    }
}
