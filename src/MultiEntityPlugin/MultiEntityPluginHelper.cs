/*
 * Builds the data for one intercompany tab. The constructor picks a processor for the Relations or
 * Transactions tab. OnTabLoad is the entry point: it checks realm access, optionally reconciles
 * realm changes, pages through pending FDP files and serializes the results into a TabData JSON
 * message. FEATURESBRIDGE calls are marshalled onto the browser control's dispatcher through
 * DispatchHelper, while manager calls run on worker tasks that are waited on, so OnTabLoad blocks
 * until all work is done. The request and response methods are thin wrappers over the chosen
 * processor that turn exceptions into QBExceptionError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ManagedCommon.Utils.Tracing;
using MultiEntity.Managed;
using MultiEntity.Managed.Configuration;
using MultiEntity.Managed.DataModel;
using MultiEntity.Managed.Utils;
using Newtonsoft.Json;
namespace QuickBooks.AppShell.Plugins.MultiEntityPlugin
{
    class MultiEntityPluginHelper
    {
        /// <summary>
        /// Stays null for any tab type other than Relations or Transactions; every use goes through
        /// ?., so the calls are skipped instead of throwing.
        /// </summary>
        IFDPDataProcessor fdpDataProcessor;
        /// <summary>
        /// The constructor always overwrites this initial value with the tab type it is given.
        /// </summary>
        TabType tabType = TabType.Count;
        public MultiEntityPluginHelper(TabType tabType)
        {
            if (tabType == TabType.Relations)
            {
                fdpDataProcessor = new FDPDataProcessorRelation();
            }
            else if (tabType == TabType.Transactions)
            {
                fdpDataProcessor = new FDPDataProcessorTransaction();
            }
            this.tabType = tabType;
        }

        /// <summary>
        /// Applies realm-change updates received from partners. It fetches pending update files
        /// with their processing tasks and waits for all of them. For each successful one it
        /// updates the stored relation realm on the dispatcher. It deletes only the files whose
        /// update succeeded or whose relation no longer exists, so failed ones stay stored.
        /// </summary>
        private async Task CheckAndProcessRelationUpdate(string realmId, string browserInstanceId)
        {
            try
            {
                IMultiEntityManager multiEntityInstance = MultiEntityManager.getInstance(realmId);
                StatusCode dbStatus = StatusCode.Error;
                // Blocks on the fetch with .Result; each tuple pairs a file with the task that
                // processed it, and either may be null.
                List<Tuple<FileData, Task<GenericResponse>>> updateList = multiEntityInstance.FetchAndProcessRelationUpdateAsync(realmId).Result;

                if (updateList != null)
                {
                    var tasks = new List<Task>();
                    foreach (var item in updateList)
                    {
                        if (item.Item2 != null)
                        {
                            tasks.Add(item.Item2);
                        }
                    }

                    // Every non-null task must finish before its Result is read below; a faulted
                    // task makes WaitAll throw, which is caught and logged, and then nothing is
                    // deleted.
                    Task.WaitAll(tasks.ToArray());

                    var idsToDelete = new List<FileAttributes>();
                    foreach (var item in updateList)
                    {
                        if (item.Item1 != null && item.Item1.fileAttribute != null && item.Item2 != null && item.Item2.Result != null
                                && StatusCode.Success == item.Item2.Result.StatusCode)
                        {
                            // Reset for each item so a success from an earlier file cannot carry
                            // over when the dispatcher call is skipped because the browser control
                            // is missing.
                            dbStatus = StatusCode.Error;
                            RelationUpdate relationUpdate = Util.DeserializeJSON<RelationUpdate>(item.Item1.data);
                            if (relationUpdate != null)
                            {
                                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                                {
                                    // Dispatcher.Invoke runs this synchronously, so dbStatus holds
                                    // the bridge result, cast to StatusCode, before the check
                                    // below.
                                    dbStatus = (StatusCode)FEATURESBRIDGE.UpdateRelationRealm(relationUpdate.SrcRealmId, relationUpdate.UpdatedRealmId);
                                });
                            }
                            // RelationInfoNotFound counts as handled, so a file for a relation
                            // that no longer exists is still deleted.
                            if (dbStatus == StatusCode.Success || dbStatus == StatusCode.RelationInfoNotFound)
                            {
                                idsToDelete.Add(item.Item1.fileAttribute);
                            }
                            else
                            {
                                TraceMessage.Warning(String.Format("MULTIENTITY_WARNING : CheckAndProcessRelationUpdate::Failed to update DB. StatusCode: {0}, CurrRealmId: {1}", dbStatus, realmId));
                            }
                        }
                        else
                        {
                            TraceMessage.Warning(String.Format("MULTIENTITY_WARNING : CheckAndProcessRelationUpdate::Failed to process Relation update or some items returned null, CurrRealmId: {0}", realmId));
                        }
                    }
                    if (idsToDelete?.Count > 0)
                    {
                        await multiEntityInstance.DeleteRequestsAsync(idsToDelete);
                    }
                }
                else
                {
                    TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityPluginHelper::CheckAndProcessRelationUpdate FetchAndProcessRelationUpdateAsync returned null");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error(String.Format("MULTIENTITY_ERROR : MultiEntityPluginHelper::CheckAndProcessRelationUpdate Exception {0}", ex.StackTrace));
            }
        }

        /// <summary>
        /// Detects that the current realm id differs from the id cached for multi-entity use, sends
        /// that change to the partner realms and then caches the new id. Nothing happens when the
        /// cached id is empty or matches. The cache is updated only if no partner list was found or
        /// the partner update succeeded; a failed list read or a failed update returns early.
        /// </summary>
        private void HandleRealmReset(string realmId, string browserInstanceId = "")
        {
            try
            {
                GenericResponse response = new GenericResponse();
                // Starts as Success so the cache is still updated when there are no partners to
                // notify.
                response.StatusCode = StatusCode.Success;

                bool retStatusCode = false;
                string meCacheRealmId = string.Empty;
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                {
                    meCacheRealmId = FEATURESBRIDGE.GetMECacheRealmId(ref retStatusCode);
                });
                // An empty cached id from a successful read is treated as nothing to reconcile;
                // only a failed read is logged.
                if (retStatusCode && !string.IsNullOrEmpty(meCacheRealmId))
                {
                    if (!meCacheRealmId.Equals(realmId))
                    {
                        String respStr = String.Empty;
                        int retStatus = -1;
                        DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                        {
                            respStr = FEATURESBRIDGE.GetRealmIdList(ref retStatus, false);
                        });
                        // Any status other than 1 aborts without touching the cache.
                        if (retStatus == 1)
                        {
                            if (!String.IsNullOrEmpty(respStr))
                            {
                                RealmList respList = Util.DeserializeJSON<RealmList>(respStr);
                                if (respList != null && respList.RealmIdList != null && respList.RealmIdList.Length != 0)
                                {
                                    IMultiEntityManager multiEntityInstance = MultiEntityManager.getInstance(realmId);

                                    // Carries the cached old id, the current id and the partner
                                    // ids that must learn of the change.
                                    RelationUpdateInfo relationUpdateInfo = new RelationUpdateInfo(meCacheRealmId, realmId, respList.RealmIdList?.ToList());

                                    // Runs the async update on a worker task and blocks until it
                                    // finishes, so its status is known before the cache is
                                    // written.
                                    response = Task.Run(async () => await multiEntityInstance.UpdateRequest(realmId, relationUpdateInfo, RequestType.RealmReset)).Result;

                                    if (StatusCode.Success != response.StatusCode)
                                    {
                                        TraceMessage.Error(string.Format("MULTIENTITY_ERROR :: MultiEntityPluginHelper:HandleRealmReset Failed to send update request to partner CFs"));
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            TraceMessage.Error(string.Format("MULTIENTITY_ERROR :: MultiEntityPluginHelper:HandleRealmReset failed to get the partner RealmId List"));
                            return;
                        }

                        bool bRet = false;
                        DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                        {
                            if (StatusCode.Success == response.StatusCode)
                            {
                                bRet = FEATURESBRIDGE.SetMECacheRealmId(realmId);
                            }
                        });

                        // bRet also stays false when the browser control is not found and the
                        // dispatcher call is skipped.
                        if (!bRet)
                       {
                            TraceMessage.Error(string.Format("MULTIENTITY_ERROR : MultiEntityPluginHelper::HandleRealmReset failed to update RealmId to current RealmId"));
                        }
                    }
                }
                else if (!retStatusCode)
                {
                    TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityPluginHelper::HandleRealmReset Failed to get the stored RealmId");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error(String.Format("MULTIENTITY_ERROR : MultiEntityPluginHelper::HandleRealmReset Exception {0}", ex.StackTrace));
            }
        }

        /// <summary>
        /// Downloads pending FDP files for the tab's request types page by page and passes each
        /// one, together with the partner realm sets, to the processor. The processor fills the
        /// approval list, collects files to delete and raises the warning code. The list stays null
        /// when there is no manager or request type, or when any exception occurs; OnTabLoad
        /// reports a null list as an FDP error.
        /// </summary>
        private async Task<(List<FileData>, WarningStatusCode)> ProcessFDPData(string realmId, string browserInstanceId = "", HashSet<string> fdpResponsePartnerRealmId = null, HashSet<string> fdpRequestPartnerRealmId = null)
        {
            List<FileData> approvalList = null;
            WarningStatusCode warningStatusCode = WarningStatusCode.None;
            try
            {
                IMultiEntityManager multiEntityInstance = MultiEntityManager.getInstance(realmId);
                var fdpQueryHelper = new MultiEntity.Managed.QueryHelper.FDPQueryHelper();
                if (multiEntityInstance != null)
                {
                    List<RequestType> reqTypeList = fdpDataProcessor?.GetRequestList();
                    if (reqTypeList != null && reqTypeList.Count > 0)
                    {
                        approvalList = new List<FileData>();
                        var fileIdsToDelete = new List<FileAttributes>();
                        // A configured count of 0 falls back to 200 documents per page.
                        int documentCount = ConfigHandler.GetMinimumDocumentDownloadCount();
                        if (documentCount == 0)
                        {
                            documentCount = 200;
                        }
                        // Page 0 also returns the total count, which sets how many pages the loop
                        // walks.
                        Tuple<int, List<FileData>> totalcountAndList = await multiEntityInstance.GetFDPDataPaginatedAsync(reqTypeList.ToArray(), realmId, 0, documentCount, false);
                        // Pages rounded up: a total of 450 at 200 per page gives ceil(2.25) = 3
                        // iterations, while a total of 0 gives no iterations and nothing is
                        // processed.
                        int iterations = Convert.ToInt32(Math.Ceiling((double)(totalcountAndList.Item1) / documentCount));
                        for (int i = 0; i < iterations; i++)
                        {
                            Task<Tuple<int, List<FileData>>> task = null;
                            // The next page is requested before the current one is processed, so
                            // its download overlaps the processing; the last iteration starts no
                            // request.
                            if (i + 1 < iterations)
                            {
                                task = multiEntityInstance.GetFDPDataPaginatedAsync(reqTypeList.ToArray(), realmId, i + 1, documentCount, false);
                            }
                            if (totalcountAndList?.Item2 != null)
                            {
                                foreach (var item in totalcountAndList.Item2)
                                {
                                    fdpDataProcessor?.ProcessData(fdpQueryHelper, item, ref fileIdsToDelete, ref approvalList, ref warningStatusCode, browserInstanceId, fdpResponsePartnerRealmId, fdpRequestPartnerRealmId);
                                }
                            }
                            if (task != null)
                            {
                                // The prefetched page becomes the current one for the next
                                // iteration.
                                totalcountAndList = await task;
                            }
                        }
                        if (fileIdsToDelete?.Count > 0)
                        {
                            // All collected deletions go out in one call after every page has been
                            // processed.
                            await multiEntityInstance.DeleteRequestsAsync(fileIdsToDelete);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityPluginHelper::ProcessFDPData caught exception :" + exception.Message);
                // Partial results are discarded, so the caller sees a failure rather than an
                // incomplete list.
                approvalList = null;
            }
            return (approvalList, warningStatusCode);
        }

        /// <summary>
        /// Runs only for the Relations tab and only when the realm-reset config flag is set.
        /// </summary>
        private void PerformRealmUpdateRelatedTasks(string realmId, String browserInstanceId = "")
        {
            try
            {
                if (tabType == TabType.Relations)
                {
                    bool bCheckForRealmReset = ConfigHandler.GetCheckForRealmReset();
                    if (bCheckForRealmReset)
                    {
                        // The reset check runs first and synchronously; the relation update
                        // processing then runs on a worker task and is waited on, so both finish
                        // before FDP data is loaded.
                        HandleRealmReset(realmId, browserInstanceId);
                        //Run the method in a syncronised way
                        Task.Run(async () =>
                        {
                            await CheckAndProcessRelationUpdate(realmId, browserInstanceId);
                        }).Wait();
                    }
                }
            }
            catch (Exception exception)
            {
                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityPluginHelper::PerformRealmUpdateRelatedTasks caught exception :" + exception.Message);
            }
        }

        /// <summary>
        /// realmId may be replaced by the bridge before use. A blank id, a user outside the realm
        /// or a missing browser control yields NotAuthorized. Otherwise the response status mirrors
        /// the status of the processor's list data, while an FDP failure appears only inside the
        /// serialized TabData.
        /// </summary>
        public GenericResponse OnTabLoad(string realmId, string browserInstanceId = "", HashSet<string> fdpResponsePartnerRealmId = null, HashSet<string> fdpRequestPartnerRealmId = null, int period = -1)
        {
            GenericResponse response = new GenericResponse();
            try
            {
                bool bUserPartOfRealm = false;

                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                {
                    // The bridge receives realmId by ref, so the value checked below and used in
                    // later calls may be one it rewrote.
                    bUserPartOfRealm = FEATURESBRIDGE.IsUserPartOfRealm(ref realmId);
                });

                // bUserPartOfRealm stays false when the browser control is not found, which also
                // leads to NotAuthorized.
                if (!string.IsNullOrWhiteSpace(realmId) & bUserPartOfRealm)
                {
                    PerformRealmUpdateRelatedTasks(realmId, browserInstanceId);
                    (List<FileData>, WarningStatusCode) retValue = Task.Run(async () => await ProcessFDPData(realmId, browserInstanceId, fdpResponsePartnerRealmId, fdpRequestPartnerRealmId)).Result;
                    List<FileData> approvalList = retValue.Item1;
                    WarningStatusCode warningStatusCode = retValue.Item2;

                    // If the processor is null, these stay 0 and None and the list property is set
                    // to null.
                    int sybaseDataStatus = 0;
                    int warningStatus = (int)WarningStatusCode.None;
                    TabData tabData = new TabData();
                    tabData.SybaseListInJSON = fdpDataProcessor?.GetSybaseDataInJson(ref sybaseDataStatus, ref warningStatus, period, browserInstanceId);
                    tabData.StatusCodeSybaseListInJSON = (StatusCode)sybaseDataStatus;
                    tabData.WarningStatusCodeSybaseInJSON = (WarningStatusCode)warningStatus;

                    // A null list means FDP processing failed or did not run; the FDP list keeps
                    // its "[]" default and only its status is set to Error.
                    if (approvalList != null)
                    {
                        tabData.FDPListInJSON = JsonConvert.SerializeObject(approvalList);
                        tabData.WarningStatusCodeFDPInJSON = warningStatusCode;
                    }
                    else
                    {
                        tabData.StatusCodeFDPListInJSON = StatusCode.Error;
                    }
                    response.Message = JsonConvert.SerializeObject(tabData);
                    // The overall status follows only the processor's list status, not the FDP
                    // outcome.
                    response.StatusCode = (StatusCode)sybaseDataStatus;
                }
                else
                {
                    response.StatusCode = StatusCode.NotAuthorized;
                }
            }
            catch (Exception exception)
            {
                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityPluginHelper::OnTabLoad caught exception :" + exception.Message);
                response.StatusCode = StatusCode.QBExceptionError;
                // The exception text takes the place of the TabData JSON in Message.
                response.Message = exception.Message;
            }
            return response;
        }

        //This will be used to send a response to service
        public void sendResponseToService(ref GenericResponse res, string currRealmId, string partnerRealmId, string fileId, RequestStatus status, double unixTimeStamp, bool bContinue, bool bDeleteCreateFile, int txnId = -1, string requestId = "", String browserInstanceId = "")
        {
            // Forwards every argument to the processor, which fills res; with no processor res is
            // left as passed in, and on exception it gets QBExceptionError and the message.
            try
            {
                fdpDataProcessor?.sendResponseToService(ref res, currRealmId, partnerRealmId, fileId, status, unixTimeStamp, bContinue, bDeleteCreateFile, txnId, requestId, browserInstanceId);
            }
            catch (Exception exception)
            {
                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityPluginHelper::sendResponseToService caught exception :" + exception.Message);
                res.StatusCode = StatusCode.QBExceptionError;
                res.Message = exception.Message;
            }
        }

        /// <summary>
        /// Returns whatever the processor gives back; an exception becomes QBExceptionError with
        /// its message.
        /// </summary>
        public GenericResponse sendRequestToService(string currRealmId, string partnerRealmId, int type, string companyName)
        {
            GenericResponse response = new GenericResponse();
            try
            {
                response = fdpDataProcessor?.sendRequestToService(currRealmId, partnerRealmId, type, companyName);
            }
            catch (Exception exception)
            {
                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityPluginHelper::sendResponseToService caught exception :" + exception.Message);
                response.StatusCode = StatusCode.QBExceptionError;
                response.Message = exception.Message;
            }
            return response;
        }

        /// <summary>
        /// The return code gives the lookup outcome and doesExist gives the answer. doesExist stays
        /// false unless the lookup completes. A null manager yields Error and an exception yields
        /// QBExceptionError.
        /// </summary>
        public StatusCode doesRelationRequestFileExistInFDP(string currRealmId, string fileID, string partnerCompanyid, ref bool doesExist)
        {
            StatusCode code = StatusCode.Error;
            doesExist = false;
            IMultiEntityManager multiEntityInstance = MultiEntityManager.getInstance(currRealmId);
            try
            {
                if (multiEntityInstance != null)
                {
                    doesExist = Task.Run(async () => await multiEntityInstance.FindRelationRequestFile(fileID, partnerCompanyid)).Result;
                    code = StatusCode.Success;
                }
                else
                {
                    TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityPluginHelper ::doesRelationRequestFileExistInFDP MultiEntityManagerInstance is null");
                }
            }
            catch (Exception exception)
            {
                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityPluginHelper::doesRelationRequestFileExistInFDP caught exception :" + exception.Message);
                code = StatusCode.QBExceptionError;
            }
            return code;
        }

    }
}
