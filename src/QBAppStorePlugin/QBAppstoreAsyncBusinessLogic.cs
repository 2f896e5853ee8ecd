/*
 * Exposes three JavaScript-callable operations that drive the Web Connector process through the
 * WebConnectorCommunicator singleton: reconnecting a WSS connection, setting up an app, and
 * transferring an app from another machine. Each method gathers the signed-in account id, realm id
 * and company file path, and calls OpenAppAndCreateCommunicationChannel before it sends its
 * request. Results go back as JSON strings, mostly a serialized ServiceResponse. Exceptions raised
 * inside each try block are logged through TraceMessage and turned into a General_GenericError
 * response, so callers get a string rather than an exception. transferAppAsync also holds a
 * FEATURESBRIDGE transfer lock around its work and releases it in a finally block.
 */
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using Intuit.QBDT.WebconnectorBridge.BusinessModel.LocalService;
using Intuit.QBDT.WebconnectorBridge.Communication;
using Newtonsoft.Json;
using System;

namespace QuickBooks.AppShell.Plugins.QBAppStorePlugin
{
    [AppShellJSObject("QBDTAppstoreAsync", PluginId = "QBAppStorePlugin")]
    internal class QBAppstoreAsyncBusinessLogic
    {
        /// <summary>
        /// Returns null when the communicator answers with a null response, because result is only
        /// assigned in the other branches. Every other path returns a serialized ServiceResponse.
        /// </summary>
        public string reconnectWssConnectionAsync(string appId, string source_machine_id)
        {
            string result = null;
            try
            {
                if (QBAppstoreHelper.IsCurrentUserAuthorized())
                {
                    string appName = "";

                    // The account id comes from ProxyToQb, while setupAppAsync and
                    // transferAppAsync take the realm id from ProxyToQb.GetIUSRealmId rather than
                    // QBAppstoreHelper.getRealmID.
                    string accountId = (new ProxyToQb()).GetIUSUserId();
                    string realmId = QBAppstoreHelper.getRealmID();
                    string companyFilePath = FEATURESBRIDGE.GetCompanyFileNameAndPath();

                    // only RDM will pass appId and source_machine_id
                    bool isRDMFlow = !string.IsNullOrEmpty(appId) && !string.IsNullOrEmpty(source_machine_id);
                    // Example: appId "A1" with source_machine_id "M1" takes the RDM branch and
                    // looks up the app name. appId "A1" with an empty machine id skips the lookup,
                    // so appName stays "" and is not validated.
                    if (isRDMFlow)
                    {
                        appName = FEATURESBRIDGE.GetAppName(appId, source_machine_id);
                    }

                    // only check account id, real id, file name, only app name will present in RDM flow
                    if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(realmId) || string.IsNullOrEmpty(companyFilePath) ||
                        (isRDMFlow && string.IsNullOrEmpty(appName)))
                    {
                        // This exception is caught by the method's own catch, so the caller sees
                        // the generic "Caught exception" message, not this text.
                        throw new Exception("Null or Empty Input parameters");
                    }

                    WebConnectorCommunicator wcc = WebConnectorCommunicator.getInstance();

                    // A null singleton and a failed launch are not told apart; both produce the
                    // same launch-failure response.
                    if (wcc != null && wcc.OpenAppAndCreateCommunicationChannel())
                    {
                        // appId is passed through as received, so in the non-RDM flow it may be
                        // null or empty.
                        var response = wcc.ReconnectWssConnection(realmId, accountId, appId, companyFilePath, appName);

                        if (response != null)
                        {
                            //create json object from service response to send it to QBDT JS
                            result = JsonConvert.SerializeObject(response);
                        }
                    }
                    else
                    {
                        var errorMsg = "Failed to Launch Webconnector 3.0 Exe";
                        result = JsonConvert.SerializeObject(new ServiceResponse { StatusCode = ResponseStatusCodes.General_GenericError, Message = errorMsg });
                        TraceMessage.Error("WC_3_0_ERROR : Failed to Launch the WC3 exe");
                    }
                }
                else
                {
                    var errorMsg = "Login with proper user OII credentials and try again";
                    result = JsonConvert.SerializeObject(new ServiceResponse { StatusCode = ResponseStatusCodes.General_GenericError, Message = errorMsg });
                    TraceMessage.Error("WC_3_0_ERROR : User trying to reconnect from Plugin after signing out of OII");
                }
            }
            catch (Exception e)
            {
                // The exception text only goes to the trace log; the JSON sent back never includes
                // it.
                result = JsonConvert.SerializeObject(new ServiceResponse { StatusCode = ResponseStatusCodes.General_GenericError, Message = "Caught exception" });
                TraceMessage.Error("WC_3_0_ERROR : QBAppstoreBusinessLogic::reconnectWssConnectionAsync caught exception :" + e.Message);
            }

            return result;
        }

        /// <summary>
        /// Unlike the other two methods, the success path returns whatever string
        /// QBAppstoreHelper.subscribeApp produces, not a ServiceResponse built here.
        /// </summary>
        public string setupAppAsync(string appID, string appName, string wssUid = "")
        {
            string response = null;
            // Starts as General_GenericError so that each failure branch below only has to set
            // Message, except the expired-session case.
            ServiceResponse result = new ServiceResponse();
            result.StatusCode = ResponseStatusCodes.General_GenericError;

            try
            {
                WebConnectorCommunicator wcc = WebConnectorCommunicator.getInstance();
                // The channel is opened before the admin check, so Web Connector is launched even
                // for users who are then rejected. The value is reused later when choosing the
                // error message.
                bool bOpenChannelSuccess = wcc.OpenAppAndCreateCommunicationChannel();

                // valid channel & user is admin[First time installation] or Non-Admin [if App is already been installed]
                if (bOpenChannelSuccess && QBAppstoreHelper.isUserAdminAndMMA())
                {
                    // [step 1] Create WSS connection
                    ProxyToQb objProxyToQb = new ProxyToQb();
                    string accountId = objProxyToQb.GetIUSUserId();
                    string realmId = objProxyToQb.GetIUSRealmId();
                    string companyFileNameAndPath = FEATURESBRIDGE.GetCompanyFileNameAndPath();

                    // bOpenChannelSuccess is reused here to hold the result of creating the WSS
                    // connection.
                    bOpenChannelSuccess = wcc.CreateWssConnection(realmId, companyFileNameAndPath, accountId);

                    if (bOpenChannelSuccess)
                    {
                        // Inputs are validated only after the WSS connection has been created, so
                        // a blank appID or appName still leaves that connection in place.
                        if (string.IsNullOrWhiteSpace(appID) || string.IsNullOrWhiteSpace(appName))
                        {
                            result.Message = "Invalid input";
                            response = JsonConvert.SerializeObject(result);
                        }
                        else
                        {
                            response = QBAppstoreHelper.subscribeApp(appID, appName, wssUid);
                        }
                    }
                    else
                    {
                        result.Message = "Failed to create WSS connection";
                        response = JsonConvert.SerializeObject(result);
                        TraceMessage.Error("QBDTAppstoreAsyncBusinessLogic::setupAppAsync failed due to :" + result.Message);
                    }
                }
                else
                {
                    // Chooses the failure reason. A valid header with an open channel means the
                    // user failed the admin check; a valid header without a channel means the
                    // launch failed. An invalid header always reports an expired session, whatever
                    // the channel state.
                    if (FEATURESBRIDGE.IsOAuth2HeaderValid())
                    {
                        if (bOpenChannelSuccess)
                            result.Message = "Login with proper user and try again";
                        else
                            result.Message = "Failed to launch Webconnector";
                    }
                    else
                    {
                        result.StatusCode = ResponseStatusCodes.Authentication_AuthExpired;
                        result.Message = "Session timed out";
                    }
                    response = JsonConvert.SerializeObject(result);
                    TraceMessage.Error("QBDTAppstoreAsyncBusinessLogic::setupAppAsync failed due to :" + result.Message);
                }
            }
            catch (Exception e)
            {
                result.Message = "Caught exception";
                response = JsonConvert.SerializeObject(result);
                TraceMessage.Error("WC_3_0_ERROR :QBDTAppstoreAsyncBusinessLogic::setupAppAsync some problem occured :" + e.Message);
            }

            return response;
        }

        // appID - app Id of App should be transferred
        public string transferAppAsync(string appID, string source_machine_id)
        {
            // These defaults are what gets returned when IsValidTransfer rejects the request or a
            // required value is empty, since neither branch changes them.
            ServiceResponse objServiceResponse = new ServiceResponse();
            objServiceResponse.StatusCode = ResponseStatusCodes.General_GenericError;
            objServiceResponse.Message = "Invalid input";

            // set transfer-app source machine id with current host 
            string transferMachineID = source_machine_id;

            try
            {
                // An expired header skips the lock entirely, yet the finally block still runs with
                // the original source_machine_id.
                if (FEATURESBRIDGE.IsOAuth2HeaderValid())
                {
                    // If this is false, nothing else runs inside the try and the method returns
                    // the "Invalid input" default.
                    if (FEATURESBRIDGE.IsValidTransfer(appID, source_machine_id))
                    {
                        // acquire lock
                        FEATURESBRIDGE.AquireTransferAppLock(appID, transferMachineID);

                        // The app name is looked up with the source machine id because the
                        // transfer record still belongs to that machine at this point.
                        string appName = FEATURESBRIDGE.GetAppName(appID, source_machine_id);

                        WebConnectorCommunicator wcc = WebConnectorCommunicator.getInstance();

                        ProxyToQb objProxyToQb = new ProxyToQb();
                        string accountId = objProxyToQb.GetIUSUserId();
                        string realmId = objProxyToQb.GetIUSRealmId();
                        string companyFilePath = FEATURESBRIDGE.GetCompanyFileNameAndPath();

                        // appID is checked again here even though IsValidTransfer has already
                        // accepted it.
                        if (!string.IsNullOrEmpty(appID) && !string.IsNullOrEmpty(appName) &&
                            !string.IsNullOrEmpty(realmId) && !string.IsNullOrEmpty(companyFilePath) &&
                            !string.IsNullOrEmpty(accountId))
                        {
                            if (wcc.OpenAppAndCreateCommunicationChannel())
                            {
                                // Replaces the default object, so a failed request returns the
                                // communicator's own status and message unchanged.
                                objServiceResponse = wcc.TransferAppRequest(realmId, companyFilePath, accountId, appID, appName);

                                if (objServiceResponse.StatusCode == ResponseStatusCodes.Success)
                                {
                                    // update transfer-app table with new machineid 
                                    if (FEATURESBRIDGE.UpdateToCurrentHost(appID, source_machine_id))
                                    {
                                        // update transferMachineid with current host's machine id 
                                        transferMachineID = FEATURESBRIDGE.GetWC3MachineIdentifierFromConfigDataFile();

                                        // transferMachineID now holds the current host's id, so
                                        // the finally block releases the lock under the new owner
                                        // rather than the source machine.
                                        objServiceResponse.Message = "Transfer App Succeeded";
                                        objServiceResponse.StatusCode = ResponseStatusCodes.Success;

                                        TraceMessage.Info(String.Format("WC_3_0_ERROR :QBDTAppstoreAsyncBusinessLogic::transferAppAsync : {0}", "Transfer App Succeeded"));
                                    }
                                    else
                                    {
                                        // StatusCode is left as the Success value returned by
                                        // TransferAppRequest; only Message reports the failed
                                        // table update.
                                        objServiceResponse.Message = "Failed to update table for host";
                                        TraceMessage.Error(String.Format("WC_3_0_ERROR :QBDTAppstoreAsyncBusinessLogic::transferAppAsync : {0}",
                                            "Failed to update table for host"));
                                    }
                                }
                                else
                                {
                                    TraceMessage.Error(String.Format("WC_3_0_ERROR :QBDTAppstoreAsyncBusinessLogic::transferAppAsync failed : {0}", objServiceResponse.Message));
                                }
                            }
                            else
                            {
                                objServiceResponse.Message = "Failed to launch Webconnector";
                                TraceMessage.Error(String.Format("WC_3_0_ERROR :QBDTAppstoreAsyncBusinessLogic::transferAppAsync : {0}",
                                    "Failed to launch Webconnector"));
                            }
                        }
                        else
                        {
                            TraceMessage.Error(String.Format("WC_3_0_ERROR :QBDTAppstoreAsyncBusinessLogic::transferAppAsync Null or Empty Input parameters"));
                        }
                    }
                }
                else
                {
                    // Only this branch and a successful transfer overwrite the default status
                    // code.
                    objServiceResponse.StatusCode = ResponseStatusCodes.Authentication_AuthExpired;
                    objServiceResponse.Message = "Session timed out";

                    TraceMessage.Error(String.Format("WC_3_0_ERROR :QBDTAppstoreAsyncBusinessLogic::transferAppAsync : {0}",
                            "Session timed out"));
                }
            }
            catch (Exception e)
            {
                // Keeps whatever StatusCode the object had when the exception was thrown, which
                // may be one returned by TransferAppRequest.
                objServiceResponse.Message = "Caught exception";
                TraceMessage.Error(String.Format("WC_3_0_ERROR :QBDTAppstoreAsyncBusinessLogic::setupAppAsync some problem occured : {0}", e.Message));
            }
            finally
            {
                // release lock
                FEATURESBRIDGE.ReleaseTransferAppLock(appID, transferMachineID);
            }

            // Serialized outside the try, so a response is returned on every path that gets past
            // the finally block.
            return JsonConvert.SerializeObject(objServiceResponse);
        }
    }
}
