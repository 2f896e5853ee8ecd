/*
 * Bridges the page's multi-entity Relations and Transactions tabs to the company file and the
 * partner-request service. Most public methods follow the same path: read the current realm
 * through getRealmID, confirm with FEATURESBRIDGE that the user belongs to it, validate and parse
 * string inputs, run database work through FEATURESBRIDGE inside
 * DispatchHelper.GenericDispatcherDelegate, talk to the service through a freshly built
 * MultiEntityPluginHelper, and return a GenericResponse serialized to JSON. Two partner-realm sets
 * are shared state. onRelationsTabLoad clears them and hands them to the helper's OnTabLoad, and
 * nothing else in this class adds to them. As a result, createNewRelation's duplicate checks and
 * sendRelationResponse's cleanup only see partners that a Relations tab load has supplied.
 * Responses to relation and transaction requests take a per-request lock in the bridge and release
 * it after the work, whether it succeeds or fails.
 */
using System;
using System.Timers;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using MultiEntity.Managed;
using MultiEntity.Managed.DataModel;
using MultiEntity.Managed.Utils;
using System.Threading.Tasks;
using System.Security.Permissions;
using System.Runtime.Remoting.Messaging;
using System.Windows.Interop;
using QuickBooks.AppShell.Plugins.MultiEntityPlugin;
using System.Threading;
using static QuickBooks.AppShell.Plugins.MultiEntityPlugin.MultiEntityAsyncBusinessLogic;

namespace QuickBooks.AppShell.Plugins.MultiEntityPlugin
{
    /// <summary>
    /// The attribute names this class "MultiEntityAsync" under plugin "MultiEntityPlugin". Most
    /// public methods return a JSON string of a GenericResponse. getRealmID and getCompanyName
    /// return raw strings, and the two persona getters return enum values.
    /// </summary>
    [AppShellJSObject("MultiEntityAsync", PluginId = "MultiEntityPlugin")]
    internal class MultiEntityAsyncBusinessLogic
    {
        /// <summary>
        /// Partner realms checked by createNewRelation after its database row is written: if the
        /// destination realm is present, no request is sent to the service and SUCCESS is reported.
        /// The set is cleared and refilled only through onRelationsTabLoad.
        /// </summary>
        private HashSet<string> fdpResponsePartnerRealmId = new HashSet<string>();
        /// <summary>
        /// Partner realms that block a new relation: createNewRelation returns FILE_BUSY for any
        /// realm in this set before touching the database. sendRelationResponse removes a partner
        /// once its response is sent with SUCCESS, which lets a later createNewRelation to that
        /// partner proceed.
        /// </summary>
        private HashSet<string> fdpRequestPartnerRealmId = new HashSet<string>();

        //This method is called from CallBack Layer to get real ID
        // Inputs: String BrowserInstanceGUID, bool callOnDispatcher
        // Output : String Output
        public string getRealmID(string browserInstanceId = "", bool callOnDispatcher = true)
        {
            // Starts empty so that a failed or thrown bridge call yields an empty string. Every
            // caller treats an empty string as "not initialized" and stops.
            string realmId = string.Empty;
            try
            {
                // The lambda writes the captured local, and realmId is read right after this call
                // returns, so the lambda must have completed by then. Otherwise the empty starting
                // value is what gets returned.
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                {

                    realmId = FEATURESBRIDGE.GetRealmId();
                });

            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed here. Callers see only an empty realm id,
                // never the exception itself.
                TraceMessage.Error("MULTIENTITY_ERROR:: getRealmID : caught exception :" + ex.Message);
            }

            // Logged even when empty, which makes the trace show whether a later "realm id is
            // empty" error started here.
            TraceMessage.Debug(string.Format("MULTIENTITY_DEBUG : getRealmID returns RealmID: {0}", realmId));
            return realmId;
        }

        //This method is called from CallBack Layer to get Company File Name
        // Input: No Inputs
        // Output : String Output

        public string getCompanyName()
        {
            // Empty on failure. Callers pass the result straight into sendRequestToService, so an
            // empty name is sent as-is rather than stopping the request.
            string realmName = string.Empty;
            try
            {
                // A new proxy is built on each call. This method does not use the dispatcher,
                // unlike the FEATURESBRIDGE calls elsewhere in this class.
                realmName = new ManagedCommon.Utils.ProxyToQb().GetCompanyNameForEmail();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::getCompanyName caught exception :" + ex.Message);
            }
            // Only logs; the empty or null value is still returned to the caller.
            if (string.IsNullOrEmpty(realmName))
            {
                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::getCompanyName returning empty or null");
            }
            return realmName;
        }

        // Purpose: SendRelationshipRequest and Create that Relationship in DB 
        // Input : Destination realm, company file, accounts, String BrowserInstanceGUID, Bool callonDispatcher
        // Output string Response of success/failure
        public string createNewRelation(string dstRealm, string dstCompanyFile,
            string liabilityAccountSelected, string assetAccountSelected,
            string liabilityAccountRecNum = "-1", string assetAccountRecNum = "-1",
            int relationType = (int)RELATIONTYPE.ACCOUNTS_PAYABLE_RECEIVABLE, string browserInstanceId = "", bool callOnDispatcher = true)
        {
            // Each exit path sets a status on this object or replaces it with the helper's result,
            // and the final line serializes whichever object is current.
            var response = new GenericResponse();
            try
            {
                // Always requests dispatch (true) regardless of the callOnDispatcher argument.
                var currRealmId = getRealmID(browserInstanceId, true);
                // The current realm, the destination realm and both account names must be
                // non-empty. dstCompanyFile is not checked here and reaches CreateMERelation as
                // given.
                if (!string.IsNullOrEmpty(currRealmId) && !string.IsNullOrEmpty(dstRealm) && !string.IsNullOrEmpty(liabilityAccountSelected) && !string.IsNullOrEmpty(assetAccountSelected))
                {
                    bool bUserPartOfRealm = false;
                    DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                    {
                        // currRealmId is passed by ref, so the bridge may rewrite it. The value
                        // left after this call is the one later sent to the service as the source
                        // realm.
                        bUserPartOfRealm = FEATURESBRIDGE.IsUserPartOfRealm(ref currRealmId);
                    });
                    if (bUserPartOfRealm)
                    {
                        int liabilityAccountRecNumParse;
                        int assetAccountRecNumParse = -1;

                        bool isParsingFailed = false;
                        // Checked before parsing and before any database write, so an outstanding
                        // request from this partner leaves nothing behind and reports FILE_BUSY.
                        if (fdpRequestPartnerRealmId.Contains(dstRealm))
                        {
                            TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::createNewRelation Relation request exists already");
                            response.StatusCode = StatusCode.FILE_BUSY;
                            return JsonConvert.SerializeObject(response);
                        }
                        // Both record numbers must parse as int; the defaults "-1" parse to -1.
                        // For example, liability "12" with asset "abc" sets isParsingFailed and
                        // the method returns ERR_INVALID_INPUT without a database write.
                        if (int.TryParse(liabilityAccountRecNum, out liabilityAccountRecNumParse))
                        {
                            if (!int.TryParse(assetAccountRecNum, out assetAccountRecNumParse))
                            {
                                isParsingFailed = true;
                            }
                        }
                        else
                        {
                            isParsingFailed = true;
                        }
                        if (!isParsingFailed)
                        {
                            int retStatus = 0;
                            DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                            {
                                // Inserts the relation in state PENDING_MY_RESPONSE. The argument
                                // order here is asset before liability, for both names and record
                                // numbers, which differs from UpdateRelationAccount in
                                // editRelation.
                                retStatus = FEATURESBRIDGE.CreateMERelation(dstRealm, dstCompanyFile, relationType, (int)REQUESTSTATUS.PENDING_MY_RESPONSE, assetAccountSelected, liabilityAccountSelected,
                                    assetAccountRecNumParse, liabilityAccountRecNumParse);
                            });
                            // A bridge result of 1 means the row was written. Any other value is
                            // cast straight to StatusCode and returned.
                            if (retStatus == 1)
                            {
                                // When the partner already appears among response partners, no
                                // request is sent to the service, and the relation row just
                                // written is reported as SUCCESS.
                                if (!fdpResponsePartnerRealmId.Contains(dstRealm))
                                {

                                    MultiEntityPluginHelper relationsPluginHelper = new MultiEntityPluginHelper(TabType.Relations);
                                    // The helper's response replaces the local one, so its status
                                    // and message become what the page receives.
                                    response = relationsPluginHelper?.sendRequestToService(currRealmId, dstRealm, relationType, getCompanyName());
                                    // A failed send keeps the new row but marks it FDPFAILURE.
                                    // That is the only state resendRelationRequest will retry
                                    // from.
                                    if (response.StatusCode != StatusCode.SUCCESS)
                                    {
                                        TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::createNewRelation Failed to send request");
                                        DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                                        {
                                            retStatus = FEATURESBRIDGE.UpdateRelationState(dstRealm, (int)RELATIONSTATE.FDPFAILURE);
                                        });
                                        if (retStatus != 1)
                                        {
                                            // Only if marking FDPFAILURE also fails does the
                                            // bridge code replace the send failure's status.
                                            // Otherwise the page sees the service's error.
                                            response.StatusCode = (StatusCode)retStatus;
                                            TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::createNewRelation Failed to update status to FDPFailure");
                                        }
                                    }
                                }
                                else
                                {
                                    response.StatusCode = StatusCode.SUCCESS;
                                }
                            }
                            else
                            {
                                // The raw bridge code from the failed insert becomes the response
                                // status.
                                response.StatusCode = (StatusCode)retStatus;
                                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::CreateNewRelation failed to add entry to db");
                            }
                        }
                        else
                        {
                            response.StatusCode = StatusCode.ERR_INVALID_INPUT;
                            TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::CreateNewRelation failed to parse account rec num");
                        }
                    }
                    else
                    {
                        // The row is never created when the bridge says the user is not part of
                        // the current realm.
                        response.Message = string.Format("MULTIENTITY_ERROR : MultiEntityBusinessLogic::CreateNewRelation user not part of realm");
                        response.StatusCode = StatusCode.ERR_NOT_INITIALIZED;
                        TraceMessage.Error(response.Message);
                    }
                }
                else
                {
                    // Reached when getRealmID returned empty as well as when any of the three
                    // inputs is empty.
                    response.Message = string.Format("MULTIENTITY_ERROR : MultiEntityBusinessLogic::CreateNewRelation current realm id, dest realm id, account selected is empty");
                    response.StatusCode = StatusCode.ERR_NOT_INITIALIZED;
                    TraceMessage.Error(response.Message);
                }

            }
            catch (Exception ex)
            {
                // Only ex.Message is kept in the response. Any row already written before the
                // exception stays in the database.
                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::CreateNewRelation caught exception :" + ex.Message);
                response.StatusCode = StatusCode.ERR;
                response.Message = ex.Message;
            }
            return JsonConvert.SerializeObject(response);
        }

        // Purpose: Update the accounts of an existing Relationship in DB 
        // Input : Destination realm, company file, accounts, String BrowserInstanceGUID, Bool callonDispatcher
        // Output string Response of success/failure
        public string editRelation(string dstRealm, string dstCompanyFile,
            string liabilityAccountSelected, string assetAccountSelected,
            string liabilityAccountRecNum = "-1", string assetAccountRecNum = "-1",
            int relationType = (int)RELATIONTYPE.ACCOUNTS_PAYABLE_RECEIVABLE, string browserInstanceId = "", bool callOnDispatcher = true)
        {
            // Follows the same validation path as createNewRelation but only updates accounts. It
            // does not consult either partner set and does not contact the service.
            var response = new GenericResponse();
            try
            {

                // Unlike createNewRelation, this passes the caller's callOnDispatcher through to
                // getRealmID.
                var currRealmId = getRealmID(browserInstanceId, callOnDispatcher);
                // Same four non-empty requirements as createNewRelation; dstCompanyFile is
                // accepted but not used by this method.
                if (!string.IsNullOrEmpty(currRealmId) && !string.IsNullOrEmpty(dstRealm) && !string.IsNullOrEmpty(liabilityAccountSelected) && !string.IsNullOrEmpty(assetAccountSelected))
                {
                    bool bUserPartOfRealm = false;
                    DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                    {
                        bUserPartOfRealm = FEATURESBRIDGE.IsUserPartOfRealm(ref currRealmId);
                    });
                    if (bUserPartOfRealm)
                    {
                        int liabilityAccountRecNumParse;
                        int assetAccountRecNumParse = -1;

                        bool isParsingFailed = false;
                        // Both record numbers must parse. The "-1" defaults parse to -1, and any
                        // non-numeric value yields ERR_INVALID_INPUT.
                        if (int.TryParse(liabilityAccountRecNum, out liabilityAccountRecNumParse))
                        {
                            if (!int.TryParse(assetAccountRecNum, out assetAccountRecNumParse))
                            {
                                isParsingFailed = true;
                            }
                        }
                        else
                        {
                            isParsingFailed = true;
                        }
                        if (!isParsingFailed)
                        {
                            int retStatus = 0;
                            DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                            {
                                // Here the liability name and record number come before the asset
                                // ones, the reverse of CreateMERelation's order.
                                retStatus = FEATURESBRIDGE.UpdateRelationAccount(dstRealm, liabilityAccountSelected, assetAccountSelected,
                                    liabilityAccountRecNumParse, assetAccountRecNumParse);
                            });
                            // The raw bridge code becomes the status on every path, including
                            // success, so the page receives (StatusCode)1 when the update worked.
                            response.StatusCode = (StatusCode)retStatus;
                            if (retStatus != 1)
                            {
                                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::EditRelation failed to add entry to db");
                            }
                        }
                        else
                        {
                            response.StatusCode = StatusCode.ERR_INVALID_INPUT;
                            TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::EditRelation failed to parse account rec num");
                        }
                    }
                    else
                    {
                        response.Message = string.Format("MULTIENTITY_ERROR : MultiEntityBusinessLogic::EditRelation user not part of realm");
                        response.StatusCode = StatusCode.ERR_NOT_INITIALIZED;
                        TraceMessage.Error(response.Message);
                    }
                }
                else
                {
                    response.Message = string.Format("MULTIENTITY_ERROR : MultiEntityBusinessLogic::EditRelation current realm id, dest realm id, account selected is empty");
                    response.StatusCode = StatusCode.ERR_NOT_INITIALIZED;
                    TraceMessage.Error(response.Message);
                }

            }
            catch (Exception ex)
            {
                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::EditRelation caught exception :" + ex.Message);
                response.StatusCode = StatusCode.ERR;
                response.Message = ex.Message;
            }
            return JsonConvert.SerializeObject(response);
        }

        // Purpose: respond to a particular relationship request
        // Input : String partnerRealmId, String fileId, unixTimeStamp, status, String BrowserInstanceGUID, Bool callonDispatcher, partner company file, accounts
        // Output String status
        public string sendRelationResponse(string partnerRealmId, string fileId, double unixTimeStamp, RequestStatus status = RequestStatus.Rejected, string browserInstanceId = "", bool callOnDispatcher = true,
                                    string partnerCompanyFile = "", string liabilityAccountSelected = "", string assetAccountSelected = "", string liabilityAccountRecNum = "-1", string assetAccountRecNum = "-1",
            int relationType = (int)RELATIONTYPE.ACCOUNTS_PAYABLE_RECEIVABLE)
        {
            // The JSON of this object is returned on every path, including the early validation
            // returns.
            var response = new GenericResponse();
            // Set only after AcquireLockOnRequest returns 1, so the release below runs only for a
            // lock this call actually holds. No early return follows that point inside the try, so
            // a return added after it would skip the release.
            bool btryLock = false;
            try
            {
                // Both the partner realm and the service file id must be non-empty before anything
                // else is read.
                if (!string.IsNullOrEmpty(partnerRealmId) && !string.IsNullOrEmpty(fileId))
                {
                    String currRealmId = getRealmID(browserInstanceId, true);
                    // isSuccess turns false only when the database write fails. isFailure stays
                    // false in this method. Both are passed to sendResponseToService so the
                    // service call can report the outcome.
                    var isSuccess = true;
                    var isFailure = false;
                    bool bUserPartOfRealm = false;
                    DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                    {
                        bUserPartOfRealm = FEATURESBRIDGE.IsUserPartOfRealm(ref currRealmId);
                    });
                    // Uses IsNullOrWhiteSpace on the realm that IsUserPartOfRealm may have
                    // rewritten, so a realm made blank by the bridge is rejected too.
                    if (!string.IsNullOrWhiteSpace(currRealmId) && bUserPartOfRealm)
                    {
                        // A null manager ends the call with FAILURE before any lock is taken.
                        var currInstance = MultiEntityManager.getInstance(currRealmId);
                        if (currInstance != null)
                        {

                            int liabilityAccountRecNumParse = -1, assetAccountRecNumParse = -1;

                            // Approval needs both account names and the partner company file. A
                            // rejection accepts them empty.
                            if (status == RequestStatus.Approved)
                            {

                                if (string.IsNullOrEmpty(liabilityAccountSelected) || string.IsNullOrEmpty(assetAccountSelected) || string.IsNullOrEmpty(partnerCompanyFile))
                                {
                                    response.Message = "Failed due to invalid parameters";
                                    response.StatusCode = StatusCode.FAILURE;
                                    return JsonConvert.SerializeObject(response);
                                }
                            }
                            // Record numbers must parse for rejections as well as approvals. The
                            // "-1" defaults satisfy this.
                            if (!int.TryParse(liabilityAccountRecNum, out liabilityAccountRecNumParse))
                            {
                                response.Message = "Failed due to invalid parameters";
                                response.StatusCode = StatusCode.FAILURE;
                                return JsonConvert.SerializeObject(response);
                            }
                            if (!int.TryParse(assetAccountRecNum, out assetAccountRecNumParse))
                            {
                                response.Message = "Failed due to invalid parameters";
                                response.StatusCode = StatusCode.FAILURE;
                                return JsonConvert.SerializeObject(response);
                            }

                            MultiEntityPluginHelper relationsPluginHelper = new MultiEntityPluginHelper(TabType.Relations);
                            var returnResult = 0;
                            DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                            {
                                // The lock is keyed by the partner realm id, so two responses to
                                // the same partner cannot run at once.
                                returnResult = FEATURESBRIDGE.AcquireLockOnRequest(partnerRealmId);
                            });
                            // No lock is held here, so returning without release is correct; the
                            // bridge code is reported as the status.
                            if (returnResult != 1)
                            {
                                TraceMessage.Warning("MULTIENTITY_WARNING : MultiEntityBusinessLogic::sendRelationResponse Failed to obtain lock");
                                response.StatusCode = (StatusCode)returnResult;
                                return JsonConvert.SerializeObject(response);
                            }
                            btryLock = true;

                            // If the relation already exists, returnResult changes from the lock's
                            // 1 to ALREADY_EXISTING. Otherwise it stays 1 and the next check runs.
                            DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                            {
                                if (FEATURESBRIDGE.DoesRelationExist(partnerRealmId))
                                {
                                    returnResult = (int)StatusCode.ALREADY_EXISTING;
                                }
                            });

                            if (returnResult == 1)
                            {
                                bool doesRelationRequestFileExist = false;
                                // Asks the service whether the request file is still there. A
                                // non-1 result from the helper itself becomes the status through
                                // the else branch below.
                                returnResult = (int)relationsPluginHelper.doesRelationRequestFileExistInFDP(currRealmId, fileId, partnerRealmId,
                                    ref doesRelationRequestFileExist);
                                if (returnResult == 1)
                                {

                                    if (!doesRelationRequestFileExist)
                                    {
                                        // A missing request file is reported the same way as an
                                        // existing relation. Either way no row is written and no
                                        // response is sent.
                                        returnResult = (int)StatusCode.ALREADY_EXISTING;
                                    }
                                }
                            }

                            if (returnResult == 1)
                            {
                                // Approval writes the relation as APPROVED_BY_ME with the given
                                // accounts and record numbers.
                                if (status == RequestStatus.Approved)
                                {
                                    DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                                    {
                                        returnResult = FEATURESBRIDGE.CreateMERelation(partnerRealmId, partnerCompanyFile, relationType, (int)REQUESTSTATUS.APPROVED_BY_ME, assetAccountSelected, liabilityAccountSelected,
                                        assetAccountRecNumParse, liabilityAccountRecNumParse);
                                    });

                                    if (returnResult != 1)
                                    {
                                        isSuccess = false;
                                        response.StatusCode = (StatusCode)returnResult;
                                    }
                                }
                                else if (status == RequestStatus.Rejected)
                                {
                                    DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                                    {
                                        returnResult = FEATURESBRIDGE.CreateMERelation(partnerRealmId, partnerCompanyFile, relationType, (int)REQUESTSTATUS.REQUEST_ACCEPTED_BY_ME, assetAccountSelected, liabilityAccountSelected,
                                            assetAccountRecNumParse, liabilityAccountRecNumParse);
                                    });

                                    if (returnResult != 1)
                                    {
                                        isSuccess = false;
                                        response.StatusCode = (StatusCode)returnResult;
                                    }
                                }

                                // The response is passed by ref so the helper can set the final
                                // status and message. It runs even when the database write failed,
                                // with isSuccess false.
                                relationsPluginHelper?.sendResponseToService(ref response, currRealmId, partnerRealmId, fileId, status, unixTimeStamp, isSuccess, isFailure);

                                // Only a SUCCESS response clears the partner from the request set.
                                // After a failure, createNewRelation keeps returning FILE_BUSY for
                                // that partner.
                                if (response.StatusCode == StatusCode.SUCCESS && fdpRequestPartnerRealmId != null
                                    && fdpRequestPartnerRealmId.Contains(partnerRealmId))
                                {
                                    fdpRequestPartnerRealmId.Remove(partnerRealmId);
                                }
                            }
                            else
                            {
                                // Carries the lock-independent failure from the existence or file
                                // checks, ALREADY_EXISTING or the helper's code, to the page.
                                response.StatusCode = (StatusCode)returnResult;
                            }
                        }
                        else
                        {
                            // Logs before the message is assigned, so the second trace writes
                            // whatever message the response already holds.
                            TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendRelationResponse failed to create managed instance");
                            response.StatusCode = StatusCode.FAILURE;
                            TraceMessage.Error(response.Message);
                        }
                    }
                    else
                    {
                        response.Message = string.Format("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendRelationResponse current realm id is empty or user is not part of realm");
                        response.StatusCode = StatusCode.ERR_NOT_INITIALIZED;
                        TraceMessage.Error(response.Message);
                    }
                }
                else
                {
                    response.Message = string.Format("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendRelationResponse partnerRealmId or fileID is empty");
                    response.StatusCode = StatusCode.ERR_NOT_INITIALIZED;
                    TraceMessage.Error(response.Message);
                }

            }
            catch (Exception ex)
            {
                // Exceptions thrown after the lock was taken still fall through to the release
                // below.
                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendRelationResponse caught exception :" + ex.Message);
                response.StatusCode = StatusCode.ERR;
                response.Message = ex.Message;
            }

            // Runs after both normal completion and a caught exception, so a held lock is always
            // released before returning.
            if (btryLock)
            {
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                {
                    FEATURESBRIDGE.ReleaseLockOnRequest(partnerRealmId);
                });
            }

            return JsonConvert.SerializeObject(response);
        }

        // Purpose: Handle the loading of the Page
        // Input : String BrowserInstanceGUID, Bool callonDispatcher
        // Output String status

        public string onRelationsTabLoad(string browserInstanceId, bool callOnDispatcher)
        {
            var response = new GenericResponse();
            try
            {
                string realmId = string.Empty;
                // Always dispatches, ignoring callOnDispatcher.
                realmId = getRealmID(browserInstanceId, true);
                if (!string.IsNullOrEmpty(realmId))
                {
                    // Both sets are emptied before the helper sees them, so partners from an
                    // earlier load, possibly of another realm, do not linger.
                    fdpResponsePartnerRealmId.Clear();
                    fdpRequestPartnerRealmId.Clear();
                    MultiEntityPluginHelper relationsPluginHelper = new MultiEntityPluginHelper(TabType.Relations);
                    // The helper receives the two sets themselves, and the page receives whatever
                    // response it builds.
                    response = relationsPluginHelper?.OnTabLoad(realmId, browserInstanceId, fdpResponsePartnerRealmId, fdpRequestPartnerRealmId);
                }
                else
                {
                    response.Message = string.Format("MULTIENTITY_ERROR : MULTIENTITY_ERROR : MultiEntityBusinessLogic::onRelationsTabLoad RealmId is empty");
                    response.StatusCode = StatusCode.ERR_NOT_INITIALIZED;
                    TraceMessage.Error(response.Message);
                }
            }
            catch (Exception ex)
            {
                response.Message = "MULTIENTITY_ERROR: MultiEntityBusinessLogic::onRelationsTabLoad exception " + ex.Message;
                response.StatusCode = StatusCode.ERR;
                TraceMessage.Error(response.Message);
            }

            // Serializes with Util.SerializeJSON, while most other methods here use JsonConvert
            // directly.
            return Util.SerializeJSON<GenericResponse>(response);

        }

        // Purpose: Handle the loading of the Page
        // Input : String BrowserInstanceGUID, Bool callonDispatcher
        // Output String status

        public string onTransactionsTabLoad(string browserInstanceId, bool callOnDispatcher, int period = -1)
        {
            var response = new GenericResponse();
            try
            {
                string realmId = string.Empty;
                // Always dispatches, ignoring callOnDispatcher.
                realmId = getRealmID(browserInstanceId, true);
                if (!string.IsNullOrEmpty(realmId))
                {
                    MultiEntityPluginHelper transactionsPluginHelper = new MultiEntityPluginHelper(TabType.Transactions);
                    // Passes null for both partner sets, so loading the Transactions tab leaves
                    // the relation state in this object untouched. period is forwarded unchanged
                    // and defaults to -1.
                    response = transactionsPluginHelper?.OnTabLoad(realmId, browserInstanceId, null, null, period);
                }
                else
                {
                    response.Message = string.Format("MULTIENTITY_ERROR : MULTIENTITY_ERROR : MultiEntityBusinessLogic::onTransactionTabLoad RealmId is empty");
                    response.StatusCode = StatusCode.ERR_NOT_INITIALIZED;
                    TraceMessage.Error(response.Message);
                }
            }
            catch (Exception ex)
            {
                response.Message = "MULTIENTITY_ERROR: MultiEntityBusinessLogic::onTransactionsTabLoad exception " + ex.Message;
                response.StatusCode = StatusCode.ERR;
                TraceMessage.Error(response.Message);
            }
            return Util.SerializeJSON<GenericResponse>(response);
        }

        // Purpose: Send the response of the Transaction
        // Input : String DstRealm, String FileID, long unixTimeStamp, String RequestID , String BrowserInstanceGUID, Bool callonDispatcher
        // Output String status
        public string sendTransactionResponse(string partnerRealmId, string fileId, double unixTimeStamp, string requestId, RequestStatus status = RequestStatus.Rejected, string browserInstanceId = "", bool callOnDispatcher = true,
                                string amountString = "",
                                string expenseAccountRecNum = "-1", string expenseAccountName = "", string dueToAccountRecNum = "-1", string currencyType = "USD",
                                    string vendorName = "", string txnTypeStr = "", string vendorAccountRecNum = "-2")
        {
            // Follows the same lock-and-release pattern as sendRelationResponse, but the lock is
            // keyed by requestId instead of the partner realm.
            var response = new GenericResponse();
            // Becomes true only once the lock is held. No return follows that point inside the
            // try, so the release below always runs for a held lock.
            bool bTryLock = false;
            try
            {
                // Both the partner realm and the service file id must be non-empty.
                if (!string.IsNullOrEmpty(partnerRealmId) && !string.IsNullOrEmpty(fileId))
                {
                    String currRealmId = getRealmID(browserInstanceId, true);
                    var isSuccess = true;
                    var isFailure = false;

                    bool bUserPartOfRealm = false;
                    DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                    {
                        bUserPartOfRealm = FEATURESBRIDGE.IsUserPartOfRealm(ref currRealmId);
                    });
                    if (!string.IsNullOrWhiteSpace(currRealmId) && bUserPartOfRealm)
                    {
                        var currInstance = MultiEntityManager.getInstance(currRealmId);
                        if (currInstance != null)
                        {
                            var txnId = -1;
                            // The starting values are overwritten by the TryParse calls below.
                            // Parsing the defaults "-1" and "-2" gives -1 and -2.
                            int expenseAccountRecNumParse = -1, vendorAccountRecNumParse = -2, dueToAccountRecNumParse;

                            // && binds tighter than ||, so an empty requestId fails for any
                            // status, while the expense name and amount are required only for
                            // Approved. For example, Rejected with requestId "R1" and an empty
                            // amountString passes this check.
                            if (status == RequestStatus.Approved && (string.IsNullOrEmpty(expenseAccountName) || string.IsNullOrEmpty(amountString)) || string.IsNullOrEmpty(requestId))
                            {
                                response.Message = "Failed due to invalid parameters";
                                response.StatusCode = StatusCode.FAILURE;
                                return JsonConvert.SerializeObject(response);
                            }
                            // The expense, vendor and due-to record numbers must each parse, for
                            // rejections as well as approvals.
                            if (!int.TryParse(expenseAccountRecNum, out expenseAccountRecNumParse))
                            {
                                response.Message = "Failed due to invalid parameters";
                                response.StatusCode = StatusCode.FAILURE;
                                return JsonConvert.SerializeObject(response);
                            }
                            if (!int.TryParse(vendorAccountRecNum, out vendorAccountRecNumParse))
                            {
                                response.Message = "Failed due to invalid parameters";
                                response.StatusCode = StatusCode.FAILURE;
                                return JsonConvert.SerializeObject(response);
                            }
                            if (!int.TryParse(dueToAccountRecNum, out dueToAccountRecNumParse))
                            {
                                response.Message = "Failed due to invalid parameters";
                                response.StatusCode = StatusCode.FAILURE;
                                return JsonConvert.SerializeObject(response);
                            }
                            var returnResult = 0;

                            //Get Lock
                            DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                            {
                                // A non-1 result means the lock is not held, so the early return
                                // below needs no release.
                                returnResult = FEATURESBRIDGE.AcquireLockOnRequest(requestId);
                            });
                            if (returnResult != 1)
                            {
                                TraceMessage.Warning("MULTIENTITY_WARNING : MultiEntityBusinessLogic::sendTransactionResponse Failed to obtain lock");
                                response.StatusCode = (StatusCode)returnResult;
                                return JsonConvert.SerializeObject(response);
                            }
                            bTryLock = true;

                            var doesTransactionExist = false;
                            DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                            {
                                // Checked under the lock so two responses to the same request
                                // cannot both create a transaction.
                                doesTransactionExist = FEATURESBRIDGE.DoesTransactionExist(partnerRealmId, requestId);
                            });

                            // A transaction that already exists skips both the database write and
                            // the service response. Only the pending request file is deleted.
                            if (doesTransactionExist)
                            {
                                response.StatusCode = StatusCode.TRANSACTION_ALREADY_EXISTING;
                                // The deletion task is not awaited, so the method returns before
                                // it finishes, and exceptions from it never reach the catch below.
                                Task.Run(async () =>
                                {
                                    // The double timestamp is cast to long, which drops the
                                    // fraction, so 1700000000.9 becomes 1700000000.
                                    return await currInstance.DeleteRequestsAsync(new List<FileAttributes>() { new FileAttributes(string.Empty, fileId, (long)unixTimeStamp) });
                                });

                            }
                            else
                            {

                                if (status == RequestStatus.Approved)
                                {
                                    returnResult = 0;
                                    DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                                    {
                                        // Creates the native transaction in state
                                        // REQUEST_ACCEPTED. txnId is filled by ref and then sent
                                        // to the service; it stays -1 for rejections.
                                        returnResult = FEATURESBRIDGE.CreateNativeTransaction(partnerRealmId, expenseAccountName, expenseAccountRecNumParse, dueToAccountRecNumParse, amountString,
                                            requestId, vendorName, vendorAccountRecNumParse, (short)TXNSTATE.REQUEST_ACCEPTED, ref txnId);
                                    });
                                    if (returnResult != 1)
                                    {
                                        isSuccess = false;
                                        response.StatusCode = (StatusCode)returnResult;
                                    }

                                }
                                else if (status == RequestStatus.Rejected)
                                {
                                    returnResult = 0;
                                    short txnType = 0;
                                    // Only the exact strings "Bill" and "Check" map to a
                                    // transaction mode. Any other value, including an empty
                                    // string, is saved with type 0.
                                    if (txnTypeStr == "Bill")
                                    {
                                        txnType = ((short)TRANSMODE.MAB); //Bill Pay
                                    }
                                    else if (txnTypeStr == "Check")
                                    {
                                        txnType = ((short)TRANSMODE.REGH); //Regular Check
                                    }

                                    DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                                    {
                                        // The rejection is stored with its amount and vendor so it
                                        // can be shown, but no native transaction is created.
                                        returnResult = FEATURESBRIDGE.SaveRejectedTransaction(requestId, txnType, partnerRealmId, amountString, vendorName);
                                    });
                                    if (returnResult != 1)
                                    {
                                        isSuccess = false;
                                        response.StatusCode = (StatusCode)returnResult;
                                    }
                                }
                                // The response goes to the service for both approvals and
                                // rejections. isSuccess tells it whether the local write
                                // succeeded.
                                MultiEntityPluginHelper transactionsPluginHelper = new MultiEntityPluginHelper(TabType.Transactions);
                                // The response is passed by ref, so the helper sets the status the
                                // page finally receives. txnId, requestId and the browser instance
                                // are forwarded as well.
                                transactionsPluginHelper?.sendResponseToService(ref response, currRealmId, partnerRealmId, fileId, status, unixTimeStamp, isSuccess, isFailure, txnId, requestId, browserInstanceId);
                            }

                        }
                        else
                        {
                            response.Message = "MULTIENTITY_ERROR: MultiEntityBusinessLogic::sendTransactionResponse failed to create managed instance";
                            response.StatusCode = StatusCode.FAILURE;
                            TraceMessage.Error(response.Message);
                        }
                    }
                    else
                    {
                        response.Message = string.Format("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendTransactionResponse failed, user is not part of realm");
                        response.StatusCode = StatusCode.ERR_NOT_INITIALIZED;
                        TraceMessage.Error(response.Message);
                    }
                }
                else
                {
                    response.Message = string.Format("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendTransactionResponse partner realm id or fileid is empty");
                    response.StatusCode = StatusCode.ERR_NOT_INITIALIZED;
                    TraceMessage.Error(response.Message);
                }

            }
            catch (Exception ex)
            {
                // Exceptions thrown after the lock was taken still reach the release below.
                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::sendTransactionResponse caught exception :" + ex.Message);
                response.StatusCode = StatusCode.ERR;
                response.Message = ex.Message;
            }

            //Release Lock
            if (bTryLock)
            {
                // Releases using the same requestId key that was locked.
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                {
                    FEATURESBRIDGE.ReleaseLockOnRequest(requestId);
                });
            }

            return JsonConvert.SerializeObject(response);
        }

        public SybaseRelationsUserPersona getSybaseRelationsUserPersona(string browserInstanceId = "", bool callOnDispatcher = true)
        {
            // NotMapped is returned if the bridge call throws.
            SybaseRelationsUserPersona persona = SybaseRelationsUserPersona.NotMapped;
            try
            {

                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                {
                    persona = FEATURESBRIDGE.SybaseRelationsPersonaForUser();
                });
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MULTIENTITY_ERROR : getRelationsUserPersona caught exception :" + ex.Message);
            }
            return persona;
        }

        public SybaseTransactionsUserPersona getSybaseTransactionsUserPersona(string browserInstanceId = "", bool callOnDispatcher = true)
        {
            // NotMapped is returned if the bridge call throws.
            SybaseTransactionsUserPersona persona = SybaseTransactionsUserPersona.NotMapped;
            try
            {
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                {
                    persona = FEATURESBRIDGE.SybaseTransactionsPersonaForUser();
                });
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MULTIENTITY_ERROR : getSybaseTransactionsUserPersona caught exception :" + ex.Message);
            }
            return persona;
        }

        public string resendRelationRequest(string partnerRealmId, string browserInstanceId, bool callOnDispatcher = true)
        {
            var res = new GenericResponse();
            try
            {
                // Always dispatches, ignoring callOnDispatcher.
                var currRealmId = getRealmID(browserInstanceId, true);
                if (string.IsNullOrEmpty(currRealmId) || string.IsNullOrEmpty(partnerRealmId))
                {
                    res.Message = "MULTIENTITY_ERROR : MultiEntityBusinessLogic::resendRelationRequest empty current realm id:" + currRealmId + " or parnter realm id:" + partnerRealmId;
                    res.StatusCode = StatusCode.ERR_NOT_INITIALIZED;
                    TraceMessage.Error(res.Message);
                    return JsonConvert.SerializeObject(res);
                }
                bool bUserPartOfRealm = false;
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                {
                    bUserPartOfRealm = FEATURESBRIDGE.IsUserPartOfRealm(ref currRealmId);
                });

                if (!bUserPartOfRealm)
                {
                    TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::resendRelationRequest user not part of realm");
                    // Reports USER_HAS_NO_ACCESS, whereas the relation create, edit and respond
                    // paths report ERR_NOT_INITIALIZED for the same condition.
                    res.StatusCode = StatusCode.USER_HAS_NO_ACCESS;
                    return JsonConvert.SerializeObject(res);
                }
                var retStatus = 0;
                int relationType = 0;
                int relationState = 0;
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                {
                    // The bridge fills the status, relation type and relation state by ref in a
                    // single call for this partner.
                    FEATURESBRIDGE.GetRelationTypeAndState(ref retStatus, ref relationType, ref relationState, partnerRealmId);
                });
                if (retStatus != 1)
                {
                    TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::resendRelationRequest Failed to fetch relation type and state");
                    res.StatusCode = (StatusCode)retStatus;
                    return JsonConvert.SerializeObject(res);
                }
                // Only a relation whose earlier send failed, marked FDPFAILURE by
                // createNewRelation, is sent again. Any other state returns RELATION_EXISTS
                // without contacting the service.
                if (relationState != (int)RELATIONSTATE.FDPFAILURE)
                {
                    TraceMessage.Warning("MULTIENTITY_WARNING : MultiEntityBusinessLogic::resendRelationRequest relation state is not FDP Failure");
                    res.StatusCode = StatusCode.RELATION_EXISTS;
                    return JsonConvert.SerializeObject(res);
                }
                MultiEntityPluginHelper relationsPluginHelper = new MultiEntityPluginHelper(TabType.Relations);
                // The relation type stored in the database is reused, so the resent request
                // matches the original one.
                res = relationsPluginHelper?.sendRequestToService(currRealmId, partnerRealmId, relationType, getCompanyName());
                if (StatusCode.SUCCESS == res.StatusCode)
                {
                    DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                    {
                        // After a successful send, the relation moves back to PENDING, and the
                        // update's code, cast to StatusCode, becomes the response status.
                        res.StatusCode = (StatusCode)FEATURESBRIDGE.UpdateRelationState(partnerRealmId, (int)RELATIONSTATE.PENDING);
                    });

                    // If this update fails, the request has already been sent but the row stays
                    // FDPFAILURE, and the bridge's code is returned.
                    if (StatusCode.SUCCESS != res.StatusCode)
                    {
                        TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::resendRelationRequest Failed to update status to Pending");
                    }
                }
                else
                {
                    TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::resendRelationRequest Failed to resend request");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::resendRelationRequest caught exception :" + ex.Message);
                res.StatusCode = StatusCode.ERR;
                res.Message = ex.Message;
            }
            return JsonConvert.SerializeObject(res);
        }

        public string resendTransactionRequest(int txnID, string requestID, string browserInstanceId, bool callOnDispatcher = true)
        {
            var res = new GenericResponse();
            try
            {
                bool bUserPartOfRealm = false;
                // Passes callOnDispatcher through. Unlike resendRelationRequest, an empty realm is
                // not rejected here; only the membership check below guards the call.
                var currRealmId = getRealmID(browserInstanceId, callOnDispatcher);
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                {
                    bUserPartOfRealm = FEATURESBRIDGE.IsUserPartOfRealm(ref currRealmId);
                });

                if (!bUserPartOfRealm)
                {
                    TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::resendTransactionRequest user not part of realm");
                    res.StatusCode = StatusCode.USER_HAS_NO_ACCESS;
                    return JsonConvert.SerializeObject(res);
                }
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                {
                    // The bridge call both sends the transaction and updates its state, returning
                    // a StatusCode directly. The true flag is passed as-is.
                    res.StatusCode = FEATURESBRIDGE.SendTransactionsToServiceandUpdateState(txnID, true);

                });

                if (StatusCode.SUCCESS != res.StatusCode)
                {
                    TraceMessage.Warning("MULTIENTITY_ERROR : MultiEntityBusinessLogic::resendTransactionRequest Failed to resend transaction");
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MULTIENTITY_ERROR : MultiEntityBusinessLogic::resendTransactionRequest caught exception :" + ex.Message);
                res.StatusCode = StatusCode.ERR;
                res.Message = ex.Message;
            }
            return JsonConvert.SerializeObject(res);
        }

        /// <summary>
        ///Creates a new account for the user 
        /// </summary>
        /// <param name="browserInstanceId"></param>
        /// <param name="callOnDispatcher"></param>
        /// <param name="accountName"></param>
        /// <returns></returns>
        public string createNewAccount(string browserInstanceId = "", bool callOnDispatcher = true, string accountName = "")
        {
            bool bIsNewAccountCreated;
            var response = new GenericResponse();
            // Starts as FAILURE but is set to SUCCESS whenever no exception occurs, even if no
            // account was created. The message is what tells the two outcomes apart.
            response.StatusCode = StatusCode.FAILURE;


            try
            {
                bIsNewAccountCreated = false;
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                {
                    // accountName is passed through unvalidated, so an empty default reaches the
                    // bridge.
                    bIsNewAccountCreated = FEATURESBRIDGE.CreateNewAccount(accountName);
                });

                if (!bIsNewAccountCreated)
                {
                    TraceMessage.Info($"MULTIENTITY_INFO : MultientityBusinessLogic::createNewAccount new account was not created");
                    response.Message = "New account was not created";
                }
                else
                {
                    response.Message = "New account was created";
                }
                response.StatusCode = StatusCode.SUCCESS;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MULTIENTITY_ERROR : createNewAccount caught exception :" + ex.ToString());
                response.StatusCode = StatusCode.ERR;
                // Unlike most methods here, the response carries ex.ToString(), which includes the
                // stack trace, rather than ex.Message.
                response.Message = ex.ToString();
            }

            return JsonConvert.SerializeObject(response);
        }
        public string transactionHasData(string browserInstanceId = "", bool callOnDispatcher = true)
        {
            var response = new GenericResponse();
            // FAILURE is replaced on every path: SUCCESS on a completed check, or a specific error
            // otherwise.
            response.StatusCode = StatusCode.FAILURE;
            try
            {
                // Always dispatches, ignoring callOnDispatcher.
                var currRealm = getRealmID(browserInstanceId, true);
                bool bUserPartOfRealm = false;
                DispatchHelper.GenericDispatcherDelegate(browserInstanceId, () =>
                {
                    bUserPartOfRealm = FEATURESBRIDGE.IsUserPartOfRealm(ref currRealm);
                });


                if (!string.IsNullOrWhiteSpace(currRealm) && bUserPartOfRealm)
                {
                    IMultiEntityManager mgr = MultiEntityManager.getInstance(currRealm);
                    if (mgr != null)
                    {
                        // Only direct user transactions are checked for pending sync.
                        RequestType[] txnType = new RequestType[] { RequestType.TXN_USER_DIRECT };
                        // The answer is carried in Message as the string "true" or "false", while
                        // StatusCode only reports whether the check ran. Callers must read both
                        // fields.
                        ServerState serverState = mgr.NeedSyncUp(currRealm, txnType, false);
                        if (serverState == ServerState.NEEDS_SYNC_UP)
                        {
                            response.Message = "true";
                        }
                        else
                        {
                            response.Message = "false";
                        }
                        response.StatusCode = StatusCode.SUCCESS;
                    }
                    else
                    {
                        response.Message = "MULTIENTITY_ERROR : MultientityBusinessLogic::transactionHasData failed to create Instance";
                        response.StatusCode = StatusCode.FAILURE;
                        TraceMessage.Error(response.Message);
                    }
                }
                else
                {
                    response.Message = "MULTIENTITY_ERROR : MultientityBusinessLogic::transactionHasData Empty RelamID or user not part of realm";
                    response.StatusCode = StatusCode.ERR_NOT_INITIALIZED;
                    TraceMessage.Error(response.Message);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MULTIENTITY_ERROR : transactionHasData caught exception :" + ex.ToString());
                response.StatusCode = StatusCode.ERR;
                // The full exception text, including the stack trace, is returned in Message. On
                // this path Message is not "true" or "false", so the StatusCode must be checked
                // first.
                response.Message = ex.ToString();
            }

            return JsonConvert.SerializeObject(response);
        }

    }
}
