/*
 * Handles transaction-transfer files exchanged between related company files. Incoming responses
 * update the stored transaction, and incoming requests are reshaped into approval items.
 * ProcessData picks the path from the request type that the query helper reads from the file name.
 * For a request it rewrites the metadata, looks up the partner's liability account and company
 * name through GetRelationCFName, rewrites the data and queues the file in approvalRequestList.
 * sendResponseToService later sends a response file to the partner and deletes the processed file,
 * undoing the local transaction through deleteNativeTransaction or deleteRejectedTransaction when
 * either step fails. Every FEATURESBRIDGE call is wrapped in
 * DispatchHelper.GenericDispatcherDelegate with the browser instance id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using MultiEntity.Managed.DataModel;
using MultiEntity.Managed.QueryHelper;
using MultiEntity.Managed.Utils;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using MultiEntity.Managed;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MultiEntity.Managed.FileManager;

namespace QuickBooks.AppShell.Plugins.MultiEntityPlugin
{

    /// <summary>
    /// Processor for the TRANSACTION_REQUEST and TRANSACTION_RESPONSE file types, reached through
    /// IFDPDataProcessor.
    /// </summary>
    class FDPDataProcessorTransaction : IFDPDataProcessor
    {
        public List<RequestType> GetRequestList()
        {
            return new List<RequestType>()
            {
                RequestType.TRANSACTION_RESPONSE,
                RequestType.TRANSACTION_REQUEST
            };
        }

        /// <summary>
        /// Returns false when an exception is caught, when the request type matches neither branch,
        /// when a response cannot be deserialized or stored, or when the relation check fails. On
        /// success only response files go into fileIdsToDelete, because request files are passed on
        /// through approvalRequestList instead.
        /// </summary>
        public bool ProcessData(FDPQueryHelper fdpQueryHelper, FileData response, ref List<FileAttributes> fileIdsToDelete, ref List<FileData> approvalRequestList, ref WarningStatusCode warningStatusCode, string browserInstanceId, HashSet<string> fdpResponsePartnerRealmId = null, HashSet<string> fdpRequestPartnerRealmId = null)
        {
            bool bRet = true;
            try
            {
                // Reset first, so the caller sees only a warning raised while handling this file.
                warningStatusCode = WarningStatusCode.WARNING_NONE;
                // Stays FAIL unless a branch sets it, so a request type outside both branches
                // makes the method return false.
                StatusCode statusCode = StatusCode.FAIL;

                RequestType requestType = fdpQueryHelper.GetRequestType(response?.fileAttribute?.Name);

                if (RequestType.TRANSACTION_RESPONSE == requestType)
                {
                    var transferResponse = Util.DeserializeJSON<TransactionTransferResponseData>(response?.data);
                    var metaDataTransaction = Util.DeserializeJSON<TransactionMetaData>(response?.metaData);
                    // If either the data or the metadata deserializes to null, no update is
                    // attempted and the status stays FAIL.
                    if (transferResponse != null && metaDataTransaction != null)
                    {
                        statusCode = UpdateTransactionSybase(transferResponse.SrcRealmId,
                                                             metaDataTransaction.RequestID,
                                                             transferResponse.StatusCode,
                                                             browserInstanceId);
                    }
                }
                else if (RequestType.TRANSACTION_REQUEST == requestType)
                {
                    Dictionary<string, string> liabilityAccountCache = new Dictionary<string, string>();

                    var metaData = Util.DeserializeJSON<TransactionMetaData>(response?.metaData);

                    string txnType = string.Empty;
                    // Maps the numeric type to the label written into the new metadata. Any type
                    // other than CHECK or BILL yields an empty label, which is still written.
                    switch (metaData.TxnType)
                    {
                        case (short)TxnType.CHECK:
                            txnType = "Check";
                            break;
                        case (short)TxnType.BILL:
                            txnType = "Bill";
                            break;
                        default:
                            txnType = String.Empty;
                            break;
                    }

                    // Moving TxnType and ActionSubtype to metaData for creation of FDP receipt and routing to interested applications
                    var JsonInfo = new Dictionary<string, string>();
                    JsonInfo.Add("txnType", txnType);
                    JsonInfo.Add("requestID", metaData.RequestID);
                    JsonInfo.Add("actionSubType", metaData.ActionSubType);
                    JsonInfo.Add("action", metaData.Action);
                    if (null != response)
                    {
                        // The metadata is replaced by a JSON object holding only these four keys,
                        // so other fields of the incoming metadata are not kept on the queued
                        // file.
                        response.metaData = Util.SerializeJSON(JsonInfo);
                    }


                    var transferRequest = Util.DeserializeJSON<TransactionTransferRequestData>(response?.data);
                    string partnerRealmId = transferRequest.SrcRealmId;
                    string accountName = string.Empty;
                    int retStatus = (int)StatusCode.FAIL;

                    if (liabilityAccountCache.ContainsKey(partnerRealmId))
                    {
                        accountName = liabilityAccountCache[partnerRealmId];
                    }
                    else
                    {
                        // If cache miss, retrieve from DB
                        DispatchHelper.GenericDispatcherDelegate(
                            browserInstanceId,
                            () => {
                                // accountName and retStatus are assigned inside the delegate and
                                // read once the dispatch call returns.
                                accountName = FEATURESBRIDGE.GetRelationLiabilityAccount(partnerRealmId, ref retStatus);
                            });

                        // The account is cached only when the call reports status 1 and returns a
                        // non-blank name. Otherwise only an error is traced, and accountName keeps
                        // whatever the call returned.
                        if (1 == retStatus && false == accountName.IsNullOrWhiteSpace())
                        {
                            liabilityAccountCache.Add(partnerRealmId, accountName);
                        }
                        else
                        {
                            TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic:: Failed to fetch Liability account for realm " + partnerRealmId);
                        }
                    }

                    string srcCompanyName = string.Empty;
                    // A failed relation check ends processing before the file is queued.
                    // warningStatusCode may then hold WARNING_RELATION_NOT_FOUND, set inside
                    // GetRelationCFName.
                    if (!GetRelationCFName(browserInstanceId, partnerRealmId, ref srcCompanyName, ref warningStatusCode))
                    {
                        return false;
                    }

                    // The data is rewritten only when both the account and the company name are
                    // non-blank. Otherwise the original transfer data is queued unchanged and the
                    // call still counts as a success.
                    if (false == accountName.IsNullOrWhiteSpace() && false == srcCompanyName.IsNullOrWhiteSpace())
                    {
                        var JsonData = new Dictionary<string, string>();
                        JsonData.Add("srcRealm", transferRequest.SrcRealmId);
                        JsonData.Add("amount", transferRequest.Amount);
                        JsonData.Add("currencyType", transferRequest.CurrencyType);
                        JsonData.Add("srcCompanyName", srcCompanyName);
                        JsonData.Add("dueToAccount", accountName);
                        JsonData.Add("txnRecipientName", transferRequest.TxnRecipientName);
                        JsonData.Add("txnDate", transferRequest.TxnDate);

                        response.data = Util.SerializeJSON(JsonData);
                    }

                    // Queued for approval whether or not the data was rewritten.
                    approvalRequestList.Add(response);
                    statusCode = StatusCode.SUCCESS;
                }

                if (StatusCode.SUCCESS != statusCode)
                {
                    bRet = false;
                    TraceMessage.Error(string.Format("MULTIENTITY_ERROR : FDPDataProcessorTransaction::ProcessData error. StatusCode: {0}", statusCode));
                }
                else if ((statusCode == StatusCode.SUCCESS) && (RequestType.TRANSACTION_REQUEST != requestType ))
                {
                    // Reached only for a successful response, so the processed response file is
                    // marked for deletion.
                    fileIdsToDelete.Add(response.fileAttribute);
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a null metadata object in the request branch, is traced
                // and turned into false. Entries already added to the ref lists stay there.
                TraceMessage.Error("MULTIENTITY_ERROR : FDPDataProcessorTransaction::ProcessData caught exception :" + e.Message);
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Reads the relation record for the partner realm and returns true only when relationState
        /// parses to FEATURE_ENABLED or RELATION_RECEIVED. For example, "1" first moves the
        /// relation to RELATION_RECEIVED and then succeeds; "3" succeeds directly. Any other number
        /// sets WARNING_RELATION_NOT_FOUND and returns false. A missing or non-numeric state
        /// returns false without setting a warning. On success, srcCompanyName gets the record's
        /// companyName.
        /// </summary>
        private bool GetRelationCFName(
            string browserInstanceId,
            string partnerRealmId,
            ref string srcCompanyName, 
            ref WarningStatusCode warningStatusCode)
        {
            bool bSucc = false;
            int retStatus = (int)StatusCode.FAIL;
            string relationState = string.Empty;

            // Receives the warning from GetRelation but is never copied to the caller's
            // warningStatusCode.
            int discardedWarningStatus = (int)WarningStatusCode.WARNING_NONE;

            try
            {
                dynamic retJson = null;

                DispatchHelper.GenericDispatcherDelegate(
                    browserInstanceId,
                    () =>
                    {
                        // retJson is dynamic, so relationState and companyName are resolved at run
                        // time. A failure there, or in GetRelation, lands in the catch below.
                        retJson = JsonConvert.DeserializeObject(FEATURESBRIDGE.GetRelation(ref retStatus, partnerRealmId, ref discardedWarningStatus));
                    });


                int relationStateAsNum = -1;
                relationState = retJson?.relationState;
                if (!relationState.IsNullOrWhiteSpace() && int.TryParse(relationState, out relationStateAsNum))
                {
                    // FDPRelationshipStates.FEATURE_ENABLED = 1
                    if ((int)FDPRelationshipStates.FEATURE_ENABLED == relationStateAsNum)
                    {
                        StatusCode relStatus = StatusCode.FAIL;

                        DispatchHelper.GenericDispatcherDelegate(
                        browserInstanceId,
                        () =>
                        {
                            // A relation still at FEATURE_ENABLED is moved to RELATION_RECEIVED
                            // before the transaction is accepted. If that update does not return
                            // SUCCESS, the method returns false.
                            relStatus = (StatusCode)FEATURESBRIDGE.UpdateRelationState(partnerRealmId, (int)FDPRelationshipStates.RELATION_RECEIVED);
                        });

                        if (StatusCode.SUCCESS != relStatus)
                        {
                            TraceMessage.Error(string.Format("MULTIENTITY_ERROR : FDPDataProcessorTransaction::ProcessData failed to UpdateRelationState. StatusCode: {0}", relStatus));
                            return bSucc;
                        }
                    }
                    // FDPRelationshipStates.RELATION_RECEIVED = 3
                    else if ((int)FDPRelationshipStates.RELATION_RECEIVED != relationStateAsNum)
                    {
                        TraceMessage.Warning("MULTIENTITY_WARNING : MultiEntityBusinessLogic:: Relation is not in valid state in this company but is present in the partner company file ");
                        warningStatusCode = WarningStatusCode.WARNING_RELATION_NOT_FOUND;
                        return bSucc;
                    }

                    // May be null or blank. ProcessData checks for that before rewriting the data.
                    srcCompanyName = retJson?.companyName;
                    bSucc = true;
                }
                else
                {
                    TraceMessage.Warning("MULTIENTITY_WARNING : MultiEntityBusinessLogic:: Relation is not in valid state in this company but is present in the partner company file ");
                    return bSucc;
                }
            }
            catch (Exception e)
            {
                TraceMessage.Warning("MULTIENTITY_WARNING : MultiEntityBusinessLogic:: Relation does not exist in this company but is present in the partner company file " + e.Message);
                // Any exception is treated as a missing relation: the warning is set and false is
                // returned.
                warningStatusCode = WarningStatusCode.WARNING_RELATION_NOT_FOUND;
            }

            return bSucc;
        }

        /// <summary>
        /// Returns the transaction list for the period as JSON. The default "{}\n" is returned if
        /// the bridge call throws before assigning. status receives the bridge's status, or
        /// GET_RELATION_FAIL on an exception. warningStatus is not changed.
        /// </summary>
        public string GetSybaseDataInJson(ref int status, ref int warningStatus, int period, string browserInstanceId = "")
        {
            string jsonTxn = "{}\n";
            int retStatus = (int)StatusCode.FAIL;
            try
            {
                DispatchHelper.GenericDispatcherDelegate(
                    browserInstanceId,
                    () => {
                        jsonTxn = FEATURESBRIDGE.GetTxnListForPeriodInJSON(ref retStatus, period);
                    });

                status = retStatus;
            }
            catch (Exception e)
            {
                TraceMessage.Error("MULTIENTITY_ERROR : FDPDataProcessorTransaction::GetSybaseDataInJson caught exception :" + e.Message);
                status = (int)StatusCode.GET_RELATION_FAIL;
            }

            return jsonTxn;
        }

        /// <summary>
        /// Maps the partner's answer to a stored state: Success becomes RESPONSE_RECEIVED and Deny
        /// becomes FAILED. An empty or null realmId, or any other status, makes no call and returns
        /// FAIL.
        /// </summary>
        private StatusCode UpdateTransactionSybase(string realmId,  string requestId, RequestStatus status, string browserInstanceId)
        {
            StatusCode dbStatus = StatusCode.FAIL;

            if (false == string.IsNullOrEmpty(realmId))
            {
                DispatchHelper.GenericDispatcherDelegate(
                    browserInstanceId,
                    () => {
                        if (RequestStatus.Success == status)
                        {
                            dbStatus = (StatusCode)FEATURESBRIDGE.UpdateTransaction(realmId, requestId, (int)FDPResponseState.RESPONSE_RECEIVED);
                        }
                        else if (RequestStatus.Deny == status)
                        {
                            dbStatus = (StatusCode)FEATURESBRIDGE.UpdateTransaction(realmId, requestId, (int)FDPResponseState.FAILED);
                        }
                    });
            }

            return dbStatus;
        }

        /// <summary>
        /// bContinue controls whether a response is sent, and bDeleteCreateFile controls whether
        /// the processed file is deleted. A successful send forces the delete on. res carries the
        /// final outcome back to the caller, and a failed send or delete undoes the local
        /// transaction.
        /// </summary>
        public void sendResponseToService(ref GenericResponse res,
                                           string currRealmId, string partnerRealmId, string fileId,
                                           RequestStatus status, double unixTimeStamp, bool bContinue,
                                           bool bDeleteCreateFile, int txnId = -1, string requestId = "",
                                           string browserInstanceId = "")
        {
            IMultiEntityManager multiEntityMgr = MultiEntityManager.getInstance(currRealmId);

            if (bContinue)
            {
      
                IFile newTransactionFile = new InMemoryFile();

                newTransactionFile.Name = "transaction_transfer_resp.json";

                // The document metadata marks the file as type "other" and carries the partner
                // realm id as its only name/value pair.
                newTransactionFile.MetaData = JsonConvert.SerializeObject(new FDPDocumentMetaData(newTransactionFile.Name,
                                                                                                  "other",
                                                                                                  false,
                                                                                                  getNameValues(partnerRealmId)));
                var dataObject = new FileData();

                // The payload is a FileData whose metadata is a TRANSACTION_RESPONSE for
                // requestId. This matches the shapes that ProcessData's response branch
                // deserializes into TransactionMetaData and TransactionTransferResponseData.
                dataObject.metaData = Util.SerializeJSON(TransactionMetaData.CreateInstance(RequestType.TRANSACTION_RESPONSE,
                    requestId,
                    (short)TxnType.TRANSACTION_TRANSFER_FDP));

                // The response is built and sent only when the serialized metadata is non-null.
                // Otherwise res is left as passed in.
                if (null != dataObject.metaData)
                {
                    var responseData = new TransactionTransferResponseData(currRealmId, status);
                    dataObject.data = JsonConvert.SerializeObject(responseData);
                    newTransactionFile.Data = Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(dataObject));
                    // Task.Run(...).Result blocks until CreateRequest finishes. Exceptions surface
                    // wrapped in an AggregateException, and nothing here catches them.
                    res = Task.Run(async () => await multiEntityMgr.CreateRequest(partnerRealmId, newTransactionFile)).Result;
                    if (StatusCode.SUCCESS == res.StatusCode)
                    {
                        bDeleteCreateFile = true;
                    }
                    else
                    {
                        TraceMessage.Error(string.Format("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendTransactionResponse failed to send response to FDP from currentRealm: {0} to partnerRealmId: {1} for requestId: {2}",
                            currRealmId, partnerRealmId, requestId));

                        // Undoes the local side of the answer that could not be delivered: an
                        // approved transaction is deleted by txnId, a denial record by requestId.
                        // Any other status skips the undo, and res keeps the send result.
                        if (status == RequestStatus.Success)
                        {
                            res = deleteNativeTransaction(txnId, browserInstanceId);
                        }
                        else if (status == RequestStatus.Deny)
                        {
                            res = deleteRejectedTransaction(requestId, browserInstanceId);
                        }

                        if (StatusCode.SUCCESS == res.StatusCode)
                        {
                            // Even when the undo succeeds, the overall result is reported as FAIL
                            // because the partner never received the response.
                            res.StatusCode = StatusCode.FAIL;
                        }
                    }
                }
            }

            if (bDeleteCreateFile)
            {
                // Deletes the processed file by fileId. The timestamp is truncated to a long, so
                // 12.7 becomes 12.
                var deleteResp = Task.Run(async () => await multiEntityMgr.DeleteRequestsAsync(new List<FileAttributes>()
                        { new FileAttributes(string.Empty, fileId,(long)unixTimeStamp,"",null) })).Result;

                if (null != deleteResp && 0 < deleteResp.Count)
                {
                    // Only the first result is checked, since exactly one file was requested.
                    if (StatusCode.SUCCESS != deleteResp[0]?.StatusCode)
                    {
                        TraceMessage.Error(string.Format("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendTransactionResponse failed to delete file. FileId: {0}",
                            fileId));
                        if (status == RequestStatus.Success)
                        {
                            res = deleteNativeTransaction(txnId, browserInstanceId);
                        }
                        else if (status == RequestStatus.Deny)
                        {
                            res = deleteRejectedTransaction(requestId, browserInstanceId);
                        }

                        if (StatusCode.SUCCESS == res.StatusCode)
                        {
                            res.StatusCode = StatusCode.FAIL;
                        }
                    }
                    else if (StatusCode.AUTHENTICATION_ERROR != res.StatusCode)
                    {
                        // After a successful delete, the result becomes SUCCESS unless it already
                        // holds AUTHENTICATION_ERROR.
                        res.StatusCode = StatusCode.SUCCESS;
                    }
                }
                else
                {
                    TraceMessage.Error(string.Format("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendTransactionResponse failed to delete file. FileId: {0}",
                        fileId));

                    // A null or empty delete result counts as failure. Here Deny deletes the
                    // rejected record and every other status, not just Success, deletes the native
                    // transaction by txnId.
                    res = (status == RequestStatus.Deny) ? deleteRejectedTransaction(requestId, browserInstanceId) : deleteNativeTransaction(txnId, browserInstanceId);
                    if (StatusCode.SUCCESS == res.StatusCode)
                    {
                        res.StatusCode = StatusCode.FAIL;
                    }
                }
            }
        }

        public GenericResponse sendRequestToService(string currRealmId, string partnerRealmId, int type, string companyName)
        {
            GenericResponse response = new GenericResponse();

            return response;
        }

        /// <summary>
        /// A negative txnId, including the default -1, means there is no local transaction, so FAIL
        /// is returned without a bridge call.
        /// </summary>
        private GenericResponse deleteNativeTransaction(int txnId, string browserInstanceId = "")
        {
            GenericResponse res = new GenericResponse();
            res.StatusCode = StatusCode.FAIL;
            if (txnId < 0)
            {
                return res;
            }

            DispatchHelper.GenericDispatcherDelegate(
            browserInstanceId,
            () => {
                res.StatusCode = (StatusCode)FEATURESBRIDGE.DeleteNativeTransaction(txnId);
            });

            if (StatusCode.SUCCESS == res.StatusCode)
            {
                res.StatusCode = StatusCode.FAIL;
            }

            return res;
        }

        /// <summary>
        /// A null or empty requestId returns FAIL without a bridge call. Otherwise the bridge's
        /// status is returned as is.
        /// </summary>
        private GenericResponse deleteRejectedTransaction(string requestId, string browserInstanceId = "")
        {
            GenericResponse res = new GenericResponse();
            res.StatusCode = StatusCode.FAIL;
            if (null == requestId || "" == requestId)
            {
                return res;
            }

            DispatchHelper.GenericDispatcherDelegate(
            browserInstanceId,
            () => {
                res.StatusCode = (StatusCode)FEATURESBRIDGE.DeleteRejectedTransaction(requestId);
            });

            return res;
        }

        /// <summary>
        /// Builds the one-pair name/value array (key "realmId") used in the response file's
        /// document metadata.
        /// </summary>
        private NameValue[] getNameValues(string realmId)
        {
            return new NameValue[]
            {
                new NameValue("realmId", realmId)
            };
        }

    }
}
