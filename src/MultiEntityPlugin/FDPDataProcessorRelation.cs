/*
 * Handles relation messages between the local company realm and a partner realm, which travel as
 * JSON files through a request service. GetSybaseDataInJson reads every stored relation through
 * FEATURESBRIDGE on the dispatcher picked by browserInstanceId. ProcessData works out the request
 * type from a file's name, updates the stored relation state and decides whether each file is
 * deleted, queued for user approval or answered automatically. sendResponseToService and
 * sendRequestToService wrap a payload in an in-memory file and post it to the partner through the
 * client for the current realm, blocking until the async call ends. The class keeps no fields, so
 * all state across calls lives in the lists and partner-id sets the caller passes in.
 */
using MultiEntity.Managed;
using MultiEntity.Managed.DataModel;
using MultiEntity.Managed.QueryHelper;
using MultiEntity.Managed.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuickBooks.AppShell.Plugins.MultiEntityPlugin
{
    /// <summary>
    /// Carries no fields, so one instance can serve any number of calls as long as the caller
    /// supplies the shared lists and sets.
    /// </summary>
    internal class FDPDataProcessorRelation : IFDPDataProcessor
    {
        #region IFDPDataProcessor

        /*
            Request type for Relation:
             1. From FDP : Relation_Create_Request (Fetching of old request to be then processed in the MultiEntity.)
             2. From MultiEntity : Relation_Create_Response (Sending and fetching of old response from MultiEntity.)
             3. From FDP : Relation_Delete_Request (Call for processing of new delete requests.)
        */
       
        /// <summary>
        /// It returns the list of requests the FDP service can process
        /// </summary>
        /// <returns>list of request types the processor can process</returns>
        public List<RequestType> GetRequestList()
        {
            // A fresh list is built on each call, so a caller that changes the returned list does
            // not affect later calls.
            List<RequestType> requestList = new List<RequestType>();
            if (requestList != null)
            {
                requestList.Add(RequestType.RELATION_CREATE_REQUEST);
                requestList.Add(RequestType.RELATION_CREATE_RESPONSE);
                requestList.Add(RequestType.RELATION_DELETE_REQUEST);
            }
            return requestList;
        }

        /// <summary>
        /// It fetches the relation data in JSON from the Sybase
        /// </summary>
        public string GetSybaseDataInJson(ref int status, ref int warningStatus, int period, string browserInstanceId = "")
        {
            // If the dispatch throws before the lambda assigns, the caller gets an empty JSON
            // object rather than null.
            string output = "{}\n";
            int retStatus = 0;
            int retWarningStatus = 0;
            try
            {
                // The bridge results go into locals because C# lambdas cannot capture ref
                // parameters; they are copied out only after the dispatched call returns.
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () => { output = FEATURESBRIDGE.GetAllRelationsInJSON(ref retStatus, ref retWarningStatus); });
                status = retStatus;
                warningStatus = retWarningStatus;
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("MULTIENTITY_ERROR : FDPDataProcessorRelation::GetSybaseDataInJson caught exception :" + ex.Message);
                // On an exception warningStatus keeps whatever value the caller passed in.
                status = (int)StatusCode.STATUSCODE_EXCEPTION;
            }
            return output;
        }

        /// <summary>
        /// Pre-processing of data fetched from QB-Desktop Service or MultiEntity Service
        /// Sends the responses to partner and file delete list for file delete request
        /// </summary>
        public bool ProcessData(FDPQueryHelper fdpQueryHelper, FileData response, ref List<FileAttributes> fileIdsToDelete, ref List<FileData> approvalRequestList, ref WarningStatusCode warningStatusCode, string browserInstanceId, HashSet<string> fdpResponsePartnerRealmId = null, HashSet<string> fdpRequestPartnerRealmId = null)
        {
            // The result is false whenever status is not success at the end. That covers an
            // unknown request type, a payload that fails to deserialize and a failed update, since
            // status starts as INVALIDDATA.
            bool response_val = true;
            try
            {
                StatusCode status = StatusCode.STATUSCODE_INVALIDDATA;
                // The request type comes only from the file attribute's name. A null response or
                // attribute passes null to GetRequestType.
                RequestType requestType = fdpQueryHelper.GetRequestType(response?.fileAttribute?.Name);
                if (RequestType.RELATION_CREATE_RESPONSE == requestType)
                {
                    #region RELATION_CREATE_RESPONSE

                    RelationResponse relation = Util.DeserializeJSON<RelationResponse>(response?.data);
                    if (relation != null)
                    {
                        // The partner's answer, carried in relation.StatusCode, is written to the
                        // local relation. An approve moves the relation to approved and a deny
                        // moves it to rejected.
                        status = UpdateRelationSybase(relation.SrcRealmId, relation.StatusCode, browserInstanceId);
                        if (StatusCode.STATUSCODE_SUCCESS == status)
                        {
                            // The response file is queued for deletion only after the local state
                            // is stored, so a failed update leaves the file to be processed again.
                            fileIdsToDelete.Add(response.fileAttribute);
                            if (fdpResponsePartnerRealmId != null && fdpResponsePartnerRealmId.Contains(relation.SrcRealmId))
                            {
                                fdpResponsePartnerRealmId.Remove(relation.SrcRealmId);
                            }
                        }
                        else
                        {
                            if (fdpResponsePartnerRealmId != null)
                            {
                                // The set thus tracks partners whose response could not be
                                // applied. Success removes the partner and failure adds it back.
                                fdpResponsePartnerRealmId.Add(relation.SrcRealmId);
                            }
                        }
                    }

                    #endregion
                }
                else if (RequestType.RELATION_DELETE_REQUEST == requestType)
                {
                    RelationDeleteRequest relation = Util.DeserializeJSON<RelationDeleteRequest>(response?.data);
                    if (relation != null)
                    {
                        // A delete request always stores a rejection. If the relation is already
                        // rejected, UpdateRelationSybase returns INVALIDDATA, so the file is not
                        // deleted and ProcessData returns false.
                        status = UpdateRelationSybase(relation.SrcRealmId, RequestStatus.REQUESTSTATUS_DENY, browserInstanceId);
                        if (StatusCode.STATUSCODE_SUCCESS == status)
                        {
                            fileIdsToDelete.Add(response.fileAttribute);
                        }
                    }
                }
                else if (RequestType.RELATION_CREATE_REQUEST == requestType)
                {
                    BaseRequest relation = Util.DeserializeJSON<BaseRequest>(response?.data);
                    if (relation != null)
                    {
                        // reqStatus stays DENY unless SendAutoRelationResponse finds the relation
                        // already approved locally and sets it to APPROVE.
                        RequestStatus reqStatus = RequestStatus.REQUESTSTATUS_DENY;
                        bool isAutoAccepted = SendAutoRelationResponse(relation.SrcRealmId, ref reqStatus, browserInstanceId);
                        if (isAutoAccepted)
                        {
                            string currentRealmId = this.getRealmID(browserInstanceId);
                            // The timestamp and file id identify the incoming request file, which
                            // sendResponseToService deletes after the approval is posted. A
                            // missing timestamp converts to 0.
                            double unixTimeStamp = Convert.ToDouble(response?.fileAttribute?.UnixUnmodifiedSince);
                            string responseFileId = response?.fileAttribute?.Id;

                            GenericResponse result = new GenericResponse();
                            // bContinue true sends the response and bDeleteCreateFile false defers
                            // deletion to the success of that send. The file is therefore not put
                            // in fileIdsToDelete here; sendResponseToService deletes it itself.
                            sendResponseToService(ref result, currentRealmId, relation.SrcRealmId, responseFileId, reqStatus, unixTimeStamp, true, false);
                            status = result.StatusCode;
                        }

                        // A request not answered automatically needs the user. The first request
                        // seen from a partner is queued for approval and the partner is recorded.
                        // Later requests from the same partner are only queued for deletion. With
                        // a null set, every such request is queued.
                        if (!isAutoAccepted)
                        {
                            if (fdpRequestPartnerRealmId != null && fdpRequestPartnerRealmId.Contains(relation.SrcRealmId))
                            {
                                fileIdsToDelete.Add(response.fileAttribute);
                            }
                            else
                            {
                                approvalRequestList.Add(response);
                                if (fdpRequestPartnerRealmId != null)
                                {
                                    fdpRequestPartnerRealmId.Add(relation.SrcRealmId);
                                }
                            }
                            // Both outcomes count as success, because the file has been handled
                            // even though no relation state changed.
                            status = StatusCode.STATUSCODE_SUCCESS;
                        }
                    }
                }

                if (status != StatusCode.STATUSCODE_SUCCESS)
                {
                    response_val = false;
                    ManagedCommon.Utils.Tracing.TraceMessage.Error($"MULTIENTITY_ERROR : FDPDataProcessorRelation::ProcessData error. StatusCode: {status}");
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("MULTIENTITY_ERROR : FDPDataProcessorRelation::ProcessData caught exception :" + ex.Message);
                response_val = false;
            }
            return response_val;
        }

        #endregion

        #region Communication

        /// <summary>
        /// Updates the relation state in Sybase
        /// </summary>
        private StatusCode UpdateRelationSybase(string realmId, RequestStatus status, string browserInstanceId)
        {
            // INVALIDDATA comes back for an empty realm id, a failed lookup, an already rejected
            // relation, or a request status other than approve or deny. In that last case the
            // dispatched lambda assigns nothing.
            StatusCode dbStatus = StatusCode.STATUSCODE_INVALIDDATA;
            int retStatus = 0;
            int relationType = 0;
            int relationState = 0;

            if (!string.IsNullOrEmpty(realmId))
            {
                // The current type and state are read first so that a rejected relation can be
                // detected before anything is written.
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () => { FEATURESBRIDGE.GetRelationTypeAndState(ref retStatus, ref relationType, ref relationState, realmId); });
                if ((int)StatusCode.STATUSCODE_SUCCESS != retStatus)
                {
                    ManagedCommon.Utils.Tracing.TraceMessage.Warning("MULTIENTITY_WARNING : FDPDataProcessorRelation::UpdateRelationSybase Failed to fetch relation type and state");
                    return dbStatus;
                }

                // Rejected is final here. Once a relation is rejected, neither an approval nor a
                // denial changes it.
                if ((int)RelationState.RS_REJECTED == relationState)
                {
                    ManagedCommon.Utils.Tracing.TraceMessage.Warning("MULTIENTITY_WARNING : FDPDataProcessorRelation::UpdateRelationSybase Relation is in rejected state and cannot be processed");
                    return dbStatus;
                }

                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                {
                    if (status == RequestStatus.REQUESTSTATUS_APPROVE)
                    {
                        // The bridge returns an int code, which is cast straight to StatusCode and
                        // returned as the write result.
                        dbStatus = (StatusCode)FEATURESBRIDGE.UpdateRelationState(realmId, (int)RelationState.RS_APPROVED);
                    }
                    else if (RequestStatus.REQUESTSTATUS_DENY == status)
                    {
                        dbStatus = (StatusCode)FEATURESBRIDGE.UpdateRelationState(realmId, (int)RelationState.RS_REJECTED);
                    }
                });
            }
            return dbStatus;
        }

        /// <summary>
        /// Checks whether a response can be sent automatically and sets its status
        /// </summary>
        private bool SendAutoRelationResponse(string partnerRealmId, ref RequestStatus status, string browserInstanceId)
        {
            // With an empty partner id no lookup runs, and the zero-initialized values are
            // compared as they stand.
            int retStatus = 0;
            int relationState = 0;
            int relationType = 0;
            if (!string.IsNullOrEmpty(partnerRealmId))
            {
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () => { FEATURESBRIDGE.GetRelationTypeAndState(ref retStatus, ref relationType, ref relationState, partnerRealmId); });
            }
            // Auto-approval needs both a successful lookup and a stored approved state. Otherwise
            // status is left as the caller set it and false is returned.
            if ((int)StatusCode.STATUSCODE_SUCCESS == retStatus && (int)RelationState.RS_APPROVED == relationState)
            {
                status = RequestStatus.REQUESTSTATUS_APPROVE;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Send's the approval/rejection response to the Relation creation request initiator 
        /// </summary>
        public void sendResponseToService(ref GenericResponse res,
                                            string currRealmId,
                                            string partnerRealmId,
                                            string fileId,
                                            RequestStatus status,
                                            double unixTimeStamp,
                                            bool bContinue,
                                            bool bDeleteCreateFile,
                                            int txnId = -1,
                                            string requestId="",
                                            string browserInstanceId = "")
        {
            // The client is taken per current realm. If none exists, nothing is sent or deleted
            // and res keeps whatever the caller passed in.
            var client = MultiEntityManager.getInstance(currRealmId);
            ManagedCommon.Utils.Tracing.TraceMessage.Info("MULTIENTITY_INFO : MultiEntityBusinessLogic::sendRelationRequestToService sending a relation creation request");
            try
            {
                if (null != client)
                {
                    // With bContinue false the method only deletes, and only when the caller set
                    // bDeleteCreateFile.
                    if (bContinue)
                    {
                        var file = new MultiEntity.Managed.FileManager.InMemoryFile();
                        file.Name = @"relation_create_resp.json";
                        // The file metadata names the partner realm through a single realmId
                        // name-value pair, which the service uses to address the partner.
                        file.MetaData = JsonConvert.SerializeObject(new FDPDocumentMetaData(file.Name, "other", false, getNameValues(partnerRealmId)));
                        var fileDataFile = new FileData();
                        // Each response gets a new GUID as its message id, so repeated responses
                        // to one partner stay distinct.
                        fileDataFile.metaData = Util.SerializeJSON(MultiEntityMetaData.CreateInstance(RequestType.RELATION_CREATE_RESPONSE, Guid.NewGuid().ToString()));
                        if (fileDataFile.metaData != null)
                        {
                            RelationResponse msg = new RelationResponse(currRealmId, status);
                            fileDataFile.data = JsonConvert.SerializeObject(msg);
                            // The payload is nested: an outer FileData JSON holds the metadata
                            // string and the RelationResponse JSON as a string. ASCII encoding
                            // turns any non-ASCII character into '?'.
                            file.Data = System.Text.Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(fileDataFile));
                            // Blocking on Task.Run(...).Result waits for the upload. A failure
                            // arrives as an AggregateException, handled in the catch below.
                            res = Task.Run(async () => await client.CreateRequest(partnerRealmId, file)).Result;
                            if (res.StatusCode == StatusCode.STATUSCODE_SUCCESS)
                            {
                                // A successful send switches on deletion of the original request
                                // file, even when the caller passed false.
                                bDeleteCreateFile = true;
                            }
                        }
                        else
                        {
                            res.Message = @"Failed to create metadata for file";
                            ManagedCommon.Utils.Tracing.TraceMessage.Error($"MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendRelationResponse {res.Message}");
                        }
                    }

                    if (bDeleteCreateFile)
                    {
                        // The request file is named by fileId and the timestamp cast to long,
                        // which drops any fractional part.
                        var deleteResp = Task.Run(async () => await client.DeleteRequestsAsync(new List<MultiEntity.Managed.DataModel.FileAttributes>(new MultiEntity.Managed.DataModel.FileAttributes[] { new MultiEntity.Managed.DataModel.FileAttributes(string.Empty, fileId, (long)unixTimeStamp, "") }))).Result;
                        if (null != deleteResp && deleteResp.Count > 0)
                        {
                            // Only the first delete result is checked. A null entry or status
                            // falls back to the enum's default value.
                            if ((int)StatusCode.STATUSCODE_SUCCESS != (int)(deleteResp[0]?.StatusCode).GetValueOrDefault())
                            {
                                ManagedCommon.Utils.Tracing.TraceMessage.Error($"MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendRelationResponse failed to delete file. FileId: {fileId}");
                                // A failed delete replaces the send's success code, so ProcessData
                                // reports failure even though the response was posted.
                                res.StatusCode = StatusCode.STATUSCODE_INVALIDDATA;
                            }
                        }
                        else
                        {
                            ManagedCommon.Utils.Tracing.TraceMessage.Error($"MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendRelationResponse failed to delete file. FileId: {fileId}");
                            res.StatusCode = StatusCode.STATUSCODE_INVALIDDATA;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendRelationRequestToService caught exception :" + ex.Message);
                // res is passed by ref, so the exception code and message reach the caller even
                // when the failure comes from a blocked async call.
                res.StatusCode = StatusCode.STATUSCODE_EXCEPTION;
                res.Message = ex.Message;
            }
        }

        /// <summary>
        /// Communication to Partner/Indentifier Service for initiating a Relation request
        /// </summary>
        public GenericResponse sendRequestToService(string currRealmId, string partnerRealmId, int type, string companyName)
        {
            // The response starts as INVALIDDATA, so every early exit below returns that code
            // without further changes.
            var response = new GenericResponse();
            response.StatusCode = StatusCode.STATUSCODE_INVALIDDATA;
            var client = MultiEntityManager.getInstance(currRealmId);
            ManagedCommon.Utils.Tracing.TraceMessage.Info("MULTIENTITY_INFO : MultiEntityBusinessLogic::sendRelationRequestToService sending a relation creation request");
            try
            {
                if (null != client)
                {
                    var file = new MultiEntity.Managed.FileManager.InMemoryFile();
                    // The request uses the same two-layer layout as the response: file metadata
                    // addressed to the partner, wrapping a FileData whose data is a JSON
                    // RelationCreateData.
                    file.Name = @"relation_create_req.json";
                    file.MetaData = Util.SerializeJSON(new FDPDocumentMetaData(file.Name, "other", false, getNameValues(partnerRealmId)));
                    if (!string.IsNullOrEmpty(file.MetaData))
                    {
                        var fileDataFile = new FileData();
                        if (null != fileDataFile)
                        {
                            fileDataFile.metaData = Util.SerializeJSON(MultiEntityMetaData.CreateInstance(RequestType.RELATION_CREATE_REQUEST, Guid.NewGuid().ToString()));
                            if (fileDataFile.metaData != null)
                            {
                                // The relation payload carries the current realm, the requested
                                // relation type and the company name to the partner.
                                RelationCreateData relationObj = new RelationCreateData(currRealmId, (RelationType)type, companyName);
                                fileDataFile.data = Util.SerializeJSON(relationObj);
                                file.Data = System.Text.Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(fileDataFile));
                                if (null != fileDataFile.data && null != file.Data)
                                {
                                    // The call blocks until the upload ends. A null result keeps
                                    // the INVALIDDATA response.
                                    var result = Task.Run(async () => await client.CreateRequest(partnerRealmId, file)).Result;
                                    if (null != result)
                                    {
                                        response = result;
                                    }
                                }
                                else
                                {
                                    ManagedCommon.Utils.Tracing.TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendRelationRequestToService failed to create a file");
                                }
                            }
                            else
                            {
                                ManagedCommon.Utils.Tracing.TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendRelationRequestToService failed to create metadata for file");
                            }
                        }
                        else
                        {
                            ManagedCommon.Utils.Tracing.TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendRelationRequestToService failed while trying to create an object in heap");
                        }
                    }
                    else
                    {
                        ManagedCommon.Utils.Tracing.TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendRelationRequestToService failed to create metadata for file upload");
                    }
                }
                else
                {
                    ManagedCommon.Utils.Tracing.TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendRelationRequestToService failed to create managed instance");
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendRelationRequestToService caught exception :" + ex.Message);
                response.StatusCode = StatusCode.STATUSCODE_EXCEPTION;
                // Exceptions, including those from the blocked upload, are returned as an
                // EXCEPTION code with the message rather than rethrown.
                response.Message = ex.Message;
            }
            return response;
        }

        /// <summary>
        /// Get realm id 
        /// </summary>
        /// <param name="browserInstanceId"></param>
        /// <returns>realm id</returns>
        #endregion
        public string getRealmID(string browserInstanceId = "")
        {
            // If the dispatch throws, an empty string is returned, and callers such as ProcessData
            // pass it on as the current realm.
            string realmId = string.Empty;
            try
            {
                // The realm id is read through the dispatcher for the given browser instance, like
                // the other bridge calls here.
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () => { realmId = FEATURESBRIDGE.GetRealmId(); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("MULTIENTITY_ERROR:: getRealmID : caught exception :" + ex.Message);
            }
            ManagedCommon.Utils.Tracing.TraceMessage.Debug($"MULTIENTITY_DEBUG : getRealmID returns RealmID: {realmId}");
            return realmId;
        }

        /// <summary>
        /// Returns real id in name-value format
        /// </summary>
        /// <param name="realmId"></param>
        /// <returns>real id in name-value format</returns>
        private NameValue[] getNameValues(string realmId)
        {
            // Builds the one-entry name-value array used in file metadata to address a partner
            // realm.
            return new NameValue[] { new MultiEntity.Managed.DataModel.NameValue("realmId", realmId) };
        }
    }
}
