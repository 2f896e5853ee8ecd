using System;
using Newtonsoft.Json;

using Newtonsoft.Json.Linq;
using QuickBooks.AppShell.Plugins;
using System.IO;
using ManagedCommon.Utils.Tracing;

namespace QuickBooks.AppShell.Plugins.DTM
{
    class CommonDTMAsyncBusinessLogic
    {
        // DTM readiness Splunk category and subcategories.
        // Events are emitted under method = DTM/DTMReadiness; the empty-result
        // subcategory fires only when no exception was caught, so
        // "DTM could not produce/parse data" is unambiguous.
        private const string SplunkCategoryReadiness = "DTM_READINESS";
        private const string SubCatReadinessException = "EXCEPTION";
        private const string SubCatReadinessEmpty = "EMPTY_RESULT";
        /// <summary>
        /// Routes an exception/empty-result event from the pre-migration readiness
        /// DTM API surface into the Splunk + DataLake trail (ManagedCommon.Utils.Helper.TrackingToSplunkAndDataLake).
        /// subCategory disambiguates between an exception and a successful-but-empty payload.
        /// </summary>
        private static void TrackReadinessSplunk(string subCategory, string method, string detail)
        {
            try
            {
                ManagedCommon.Utils.Helper.TrackingToSplunkAndDataLake(
                    SplunkCategoryReadiness,
                    subCategory,
                    string.IsNullOrEmpty(method) ? "DTMReadiness" : method,
                    detail ?? string.Empty);
            }
            catch (Exception trackEx)
            {
                // Tracking failure must never propagate. Log only.
                try
                {
                    ManagedCommon.Utils.Tracing.TraceMessage.Error(
                        "DTMReadiness::TrackReadinessSplunk failed subCat=" + subCategory +
                        " method=" + method + " ex=" + trackEx.Message);
                }
                catch { /* swallow */ }
            }
        }

        public String GetCompanyGUID(string browserInstanceId = "")
        {
            string sCompanyGUID = string.Empty;
            try
            {
                DTMDispatch.OnUI(DTMDispatch.Resolve(browserInstanceId), "GetCompanyGUID", () =>
                {
                    IntPtr ptrCompanyGuid = IntPtr.Zero;
                    FEATURESBRIDGE.GetCompanyGuid(ref ptrCompanyGuid);
                    if (ptrCompanyGuid != IntPtr.Zero)
                    {
                        sCompanyGUID = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptrCompanyGuid);
                        FEATURESBRIDGE.DeleteString(ptrCompanyGuid);
                    }
                });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=GetCompanyGUID, Severe_Error=True, Error_Message=CommonDTMAsyncBusinessLogic::GetCompanyGUID caught exception :" + ex.Message);
            }

            return sCompanyGUID;
        }

        public string getPreMigrationReadinessJson(string preMigrationVersion = "V2", string skipTaskIds = "", string browserInstanceId = "")
        {
            String sData = "";
            bool bExceptionCaught = false;
            try
            {
                sData = DTMDispatch.Run(browserInstanceId, "getPreMigrationReadinessJson", () => { return FEATURESBRIDGE.GetPreMigrationReadinessJson(preMigrationVersion, skipTaskIds); });
            }
            catch (Exception ex)
            {
                bExceptionCaught = true;
                ManagedCommon.Utils.Tracing.TraceMessage.Error("PreMigration::Error - MethodName=GetPreMigrationReadinessJson, Error_Message=CommonDTMAsyncBusinessLogic::GetPreMigrationReadinessJson caught exception :" + ex.Message);
                TrackReadinessSplunk(SubCatReadinessException, "getPreMigrationReadinessJson",
                    "version=" + (preMigrationVersion ?? string.Empty) +
                    " skipTaskIdsLen=" + (skipTaskIds == null ? 0 : skipTaskIds.Length) +
                    " ex=" + ex.GetType().Name +
                    " msg=" + (ex.Message ?? string.Empty));
            }

            if (!bExceptionCaught && string.IsNullOrWhiteSpace(sData))
            {
                TrackReadinessSplunk(SubCatReadinessEmpty, "getPreMigrationReadinessJson",
                    "version=" + (preMigrationVersion ?? string.Empty) +
                    " skipTaskIdsLen=" + (skipTaskIds == null ? 0 : skipTaskIds.Length) +
                    " dispatcherEnabled=" + DTMDispatch.IsDispatcherEnabled().ToString().ToLowerInvariant());
            }

            return sData ?? "";
        }

        public string getPreMigrationTaskDataJson(int taskId, string cutOffDate, string browserInstanceId = "")
        {
            String sData = "";
            bool bExceptionCaught = false;
            try
            {
                sData = DTMDispatch.Run(browserInstanceId, "getPreMigrationTaskDataJson", () => { return FEATURESBRIDGE.GetPreMigrationTaskDataJson(taskId, cutOffDate); });
            }
            catch (Exception ex)
            {
                bExceptionCaught = true;
                ManagedCommon.Utils.Tracing.TraceMessage.Error("PreMigration::Error - MethodName=GetPreMigrationTaskDataJson, Error_Message=CommonDTMAsyncBusinessLogic::GetPreMigrationTaskDataJson caught exception :" + ex.Message);
                TrackReadinessSplunk(SubCatReadinessException, "getPreMigrationTaskDataJson",
                    "taskId=" + taskId +
                    " cutOffDateLen=" + (cutOffDate == null ? 0 : cutOffDate.Length) +
                    " ex=" + ex.GetType().Name +
                    " msg=" + (ex.Message ?? string.Empty));
            }

            if (!bExceptionCaught && string.IsNullOrWhiteSpace(sData))
            {
                TrackReadinessSplunk(SubCatReadinessEmpty, "getPreMigrationTaskDataJson",
                    "taskId=" + taskId +
                    " cutOffDateLen=" + (cutOffDate == null ? 0 : cutOffDate.Length) +
                    " dispatcherEnabled=" + DTMDispatch.IsDispatcherEnabled().ToString().ToLowerInvariant());
            }

            return sData ?? "";
        }

        public string getPreMigrationCompletedTaskDataJson(int taskId, string browserInstanceId = "")
        {
            String sData = "";
            bool bExceptionCaught = false;
            try
            {
                sData = DTMDispatch.Run(browserInstanceId, "getPreMigrationCompletedTaskDataJson", () => { return FEATURESBRIDGE.GetPreMigrationCompletedTaskDataJson(taskId); });
            }
            catch (Exception ex)
            {
                bExceptionCaught = true;
                ManagedCommon.Utils.Tracing.TraceMessage.Error("PreMigration::Error - MethodName=GetPreMigrationCompletedTaskDataJson, Error_Message=CommonDTMAsyncBusinessLogic::GetPreMigrationCompletedTaskDataJson caught exception :" + ex.Message);
                TrackReadinessSplunk(SubCatReadinessException, "getPreMigrationCompletedTaskDataJson",
                    "taskId=" + taskId +
                    " ex=" + ex.GetType().Name +
                    " msg=" + (ex.Message ?? string.Empty));
            }

            if (!bExceptionCaught && string.IsNullOrWhiteSpace(sData))
            {
                TrackReadinessSplunk(SubCatReadinessEmpty, "getPreMigrationCompletedTaskDataJson",
                    "taskId=" + taskId +
                    " dispatcherEnabled=" + DTMDispatch.IsDispatcherEnabled().ToString().ToLowerInvariant());
            }

            return sData ?? "";
        }

        /// <summary>
        /// Switches to the Action tab for a given task
        /// </summary>
        /// <param name="taskId"></param>
        public bool goToActionTab(int taskId, string browserInstanceId = "")
        {
            try
            {
                return DTMDispatch.Run(browserInstanceId, "goToActionTab", () => { return FEATURESBRIDGE.GoToActionTab(taskId); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("PreMigration::Error - MethodName=goToActionTab, Error_Message=CommonDTMAsyncBusinessLogic::goToActionTab caught exception :" + ex.Message);
                TrackReadinessSplunk(SubCatReadinessException, "goToActionTab",
                    "taskId=" + taskId +
                    " ex=" + ex.GetType().Name +
                    " msg=" + (ex.Message ?? string.Empty));
                return false;
            }
        }  

        public string performFixAction(int taskId, string fixData, string browserInstanceId = "")
        {
            string jsonResult = string.Empty;
            bool bExceptionCaught = false;
            try
            {
                jsonResult = DTMDispatch.Run(browserInstanceId, "performFixAction", () => { return FEATURESBRIDGE.PerformFixAction(taskId, fixData); });
            }
            catch (Exception ex)
            {
                bExceptionCaught = true;
                ManagedCommon.Utils.Tracing.TraceMessage.Error("PreMigration::Error - MethodName=performFixAction, Error_Message=CommonDTMAsyncBusinessLogic::performFixAction caught exception :" + ex.Message);
                TrackReadinessSplunk(SubCatReadinessException, "performFixAction",
                    "taskId=" + taskId +
                    " fixDataLen=" + (fixData == null ? 0 : fixData.Length) +
                    " ex=" + ex.GetType().Name +
                    " msg=" + (ex.Message ?? string.Empty));
            }

            if (!bExceptionCaught && string.IsNullOrWhiteSpace(jsonResult))
            {
                TrackReadinessSplunk(SubCatReadinessEmpty, "performFixAction",
                    "taskId=" + taskId +
                    " fixDataLen=" + (fixData == null ? 0 : fixData.Length) +
                    " dispatcherEnabled=" + DTMDispatch.IsDispatcherEnabled().ToString().ToLowerInvariant());
            }

            return jsonResult ?? string.Empty;
        }

        public bool performFullPreMigrationFix(int type, string browserInstanceId = "")
        {
            try
            {
                return DTMDispatch.Run(browserInstanceId, "performFullPreMigrationFix", () => { return FEATURESBRIDGE.PerformFullPreMigrationFix(type); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("PreMigration::Error - MethodName=performFullPreMigrationFix, Error_Message=CommonDTMAsyncBusinessLogic::performFullPreMigrationFix caught exception :" + ex.Message);
                TrackReadinessSplunk(SubCatReadinessException, "performFullPreMigrationFix",
                    "type=" + type +
                    " ex=" + ex.GetType().Name +
                    " msg=" + (ex.Message ?? string.Empty));
                return false;
            }
        } 

        public string exportAllFixDataToXlsx(string browserInstanceId = "")
        {
            String sData = "";
            bool bExceptionCaught = false;
            try
            {
                sData = DTMDispatch.RunDirect(browserInstanceId, "exportAllFixDataToXlsx", () => { return FEATURESBRIDGE.ExportAllFixDataToXlsx(); });
            }
            catch (Exception ex)
            {
                bExceptionCaught = true;
                ManagedCommon.Utils.Tracing.TraceMessage.Error("PreMigration::Error - MethodName=exportAllFixDataToXlsx, Error_Message=DTMBusinessLogic::exportAllFixDataToXlsx caught exception :" + ex.Message);
                TrackReadinessSplunk(SubCatReadinessException, "exportAllFixDataToXlsx",
                    "ex=" + ex.GetType().Name +
                    " msg=" + (ex.Message ?? string.Empty));
            }

            if (!bExceptionCaught && string.IsNullOrWhiteSpace(sData))
            {
                TrackReadinessSplunk(SubCatReadinessEmpty, "exportAllFixDataToXlsx",
                    "dispatcherEnabled=" + DTMDispatch.IsDispatcherEnabled().ToString().ToLowerInvariant());
            }

            return sData ?? "";
        }

        public bool markPreMigrationTask(int taskId, bool isDone, string browserInstanceId = "")
        {
            bool bResult = false;
            try
            {
                bResult = DTMDispatch.Run(browserInstanceId, "markPreMigrationTask", () => { return FEATURESBRIDGE.MarkPreMigrationTask(taskId, isDone); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("PreMigration::Error - MethodName=markPreMigrationTask, Error_Message=CommonDTMAsyncBusinessLogic::markPreMigrationTask caught exception :" + ex.Message);
                TrackReadinessSplunk(SubCatReadinessException, "markPreMigrationTask",
                    "taskId=" + taskId +
                    " isDone=" + isDone +
                    " ex=" + ex.GetType().Name +
                    " msg=" + (ex.Message ?? string.Empty));
            }

            return bResult;
        }

        public bool IsPreMigrationTaskMarkedDone(int taskId, string browserInstanceId = "")
        {
            bool bResult = false;
            try
            {
                bResult = DTMDispatch.Run(browserInstanceId, "IsPreMigrationTaskMarkedDone", () => { return FEATURESBRIDGE.IsPreMigrationTaskMarkedDone(taskId); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("PreMigration::Error - MethodName=IsPreMigrationTaskMarkedDone, Error_Message=CommonDTMAsyncBusinessLogic::IsPreMigrationTaskMarkedDone caught exception :" + ex.Message);
                TrackReadinessSplunk(SubCatReadinessException, "IsPreMigrationTaskMarkedDone",
                    "taskId=" + taskId +
                    " ex=" + ex.GetType().Name +
                    " msg=" + (ex.Message ?? string.Empty));
            }

            return bResult;
        }

        public string getAdditionalInfo(int taskId, string browserInstanceId = "")
        {
            String sData = "{}";
            bool bExceptionCaught = false;
            try
            {
                sData = DTMDispatch.Run(browserInstanceId, "getAdditionalInfo", () => { return FEATURESBRIDGE.GetAdditionalInfo(taskId); });
            }
            catch (Exception ex)
            {
                bExceptionCaught = true;
                ManagedCommon.Utils.Tracing.TraceMessage.Error("PreMigration::Error - MethodName=getAdditionalInfo, Error_Message=CommonDTMAsyncBusinessLogic::getAdditionalInfo caught exception :" + ex.Message);
                TrackReadinessSplunk(SubCatReadinessException, "getAdditionalInfo",
                    "taskId=" + taskId +
                    " ex=" + ex.GetType().Name +
                    " msg=" + (ex.Message ?? string.Empty));
            }

            if (!bExceptionCaught)
            {
                if (string.IsNullOrWhiteSpace(sData) || sData == "{}")
                {
                    TrackReadinessSplunk(SubCatReadinessEmpty, "getAdditionalInfo",
                        "taskId=" + taskId +
                        " resultSentinel=" + (sData == "{}" ? "default" : "empty") +
                        " dispatcherEnabled=" + DTMDispatch.IsDispatcherEnabled().ToString().ToLowerInvariant());
                }
            }

            return sData ?? "{}";
        }
    }

    /// <summary>
    /// This business logic is related to class: DTM.js. js file obtained from backend to client(in UI browser) different methods of
    /// this business logic can be called directly from JavaScript functions(defined in DTM.js) to respond to any action initiated
    /// by the User (like a button click) and parameters are passed between Javascript and C# code using a JS Proxy object injected into the DTM browser Control.
    /// </summary>
    [AppShellJSObject("DTM", PluginId = "DTM")]
    class DTMBusinessLogic : CommonDTMBusinessLogic
    {
        public string openWindowsFileDialog()
        {
            string filePath = string.Empty;
            try
            {
                System.Text.StringBuilder outputFilename = new System.Text.StringBuilder(1024);
                FEATURESBRIDGE.OpenFileDialog(outputFilename, outputFilename.Capacity);
                filePath = outputFilename.ToString();
            }          
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DTM::Error - MethodName=openWindowsFileDialog, Error_Message=" + ex.Message);
            }
            return filePath ?? string.Empty;
        }
        /// <summary>
        /// The method is used to get from Native code to be send to JS code
        /// </summary>
        /// <returns></returns>
        public string getFactsValue(string varReqd, string browserInstanceId = "")
        {
            string sData = "";
            try
            {
                sData = DTMDispatch.Run(browserInstanceId, "getFactsValue", () => { return FEATURESBRIDGE.GetFactsValue(varReqd); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=getFactsValue, Severe_Error=False, varReqd=" + varReqd + ", Error_Message=DTMBusinessLogic::GetFactsValue caught exception :" + ex.Message);
            }
            return sData ?? "";
        }

        public string getConnectedAppsData(string browserInstanceId = "")
        {
            string sData = string.Empty;
            try
            {
                sData = DTMDispatch.RunDirect(browserInstanceId, "getConnectedAppsData", () => { return FEATURESBRIDGE.GetConnectedAppsData(); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=GetConnectedAppsData, Severe_Error=False, Error_Message=GetConnectedAppsData caught exception :" + ex.Message);
            }
            return sData ?? string.Empty;
        }

        /// <summary>
        /// The method is used to get from Native code to be send to JS code
        /// </summary>
        /// <param name="yearReqd">Payroll Data for the specific year.</param>
        /// <param name="isEncrypted">Return encrypted Payroll Data or not.</param>
        /// <returns></returns>
        public string getPayrollData(String yearReqd, bool isEncrypted = false, string browserInstanceId = "")
        {
            string sData = "";
            int returnIsEncrypted = 0;
            if (isEncrypted) returnIsEncrypted = 1;
            try
            {
                sData = DTMDispatch.RunDirect(browserInstanceId, "getPayrollData", () => { return FEATURESBRIDGE.GetPayRollData(yearReqd, returnIsEncrypted); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=getPayrollData, Severe_Error=False, Error_Message=DTMBusinessLogic::GetPayrollData caught exception :" + ex.Message);
            }
            return sData ?? "";
        }

        /// <summary>
        /// The method is used to get from Native code to be send to JS code
        /// </summary>
        /// <returns></returns>
        public Boolean isAdminUser(string browserInstanceId = "")
        {
            bool bRes = false;
            try
            {
                bRes = DTMDispatch.Run(browserInstanceId, "isAdminUser", () => { return FEATURESBRIDGE.IsAdminUser(); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=isAdminUser, Severe_Error=False, Error_Message=DTMBusinessLogic::IsAdminUser caught exception :" + ex.Message);
            }
            return bRes;
        }

        public void launchHelpInExternal(string helpUrl)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(helpUrl))
                    return;

                Uri helpUri;
                if (!Uri.TryCreate(helpUrl.Trim(), UriKind.Absolute, out helpUri) ||
                    (helpUri.Scheme != Uri.UriSchemeHttp && helpUri.Scheme != Uri.UriSchemeHttps))
                {
                    ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=launchHelpInExternal, Severe_Error=False, Error_Message=DTMBusinessLogic::launchHelpInExternal rejected help url that is not an absolute http(s) url");
                    return;
                }

                // Since we are invoking the Help content in external browser, we need to proxy this request to QB.
                ManagedCommon.Utils.ProxyToQb proxy = new ManagedCommon.Utils.ProxyToQb();
                proxy.ExecQBCommand("qbw:qbbrowser?url=" + Uri.EscapeDataString(helpUri.AbsoluteUri) + "&external=y");
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=launchHelpInExternal, Severe_Error=False, Error_Message=DTMBusinessLogic::launchHelpInExternal caught exception :" + ex.Message);
            }
        }

        public bool isModernizationEnabled()
        {
            bool result = false;
            string strModernizationEnabled = string.Empty;

            try
            {
                strModernizationEnabled = Plugins.BankFeedsFdpPlugin.BankFeedsFdpUtil.ReadHostConfig(DTMConsts.DCEBaseKey, DTMConsts.DCEModernizationEnabledKey);

                if (strModernizationEnabled == "1")
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=isModernizationEnabled, Severe_Error=False, Error_Message=DTMBusinessLogic::isModernizationEnabled caught exception :" + ex.Message);
            }

            return result;
        }

        public bool isPIIEncryptionEnabledForPayroll()
        {
            bool isPIIEncryptionEnabled = true;

            try
            {
                string strPIIEncryptionEnabled = string.Empty;
                strPIIEncryptionEnabled = Common.ConfigHelper.GetValueFromDCE(DTMConsts.DCEBaseKey, DTMConsts.DCEPayrollPIIEncryptionEnabledKey);
                if (!string.IsNullOrEmpty(strPIIEncryptionEnabled) && (strPIIEncryptionEnabled == "0"))
                {
                    isPIIEncryptionEnabled = false;
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=isPIIEncryptionEnabledForPayroll, Severe_Error=False, Error_Message=DTMBusinessLogic::isPIIEncryptionEnabledForPayroll caught exception :" + ex.Message);
                // In case of exception we would be returning false as IsPIIEncryptionEnabled default value is true
                isPIIEncryptionEnabled = false;
            }
            ManagedCommon.Utils.Tracing.TraceMessage.Info(string.Format("DesktopMigration::DTM - MethodName=isPIIEncryptionEnabledForPayroll result={0}", isPIIEncryptionEnabled));
            return isPIIEncryptionEnabled;
        }

        /// <summary>
        /// The method is used to get from Native code to be send to JS code
        /// </summary>
        /// <returns></returns>
        public string getKeyList(string browserInstanceId = "")
        {
            string sData = string.Empty;
            try
            {
                sData = DTMDispatch.Run(browserInstanceId, "getKeyList", () => { return FEATURESBRIDGE.GetEncryptedKeyList(); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=getKeyList, Severe_Error=False, Error_Message=getKeyList caught exception :" + ex.Message);
            }
            return sData ?? string.Empty;
        }

        /// <summary>
        /// The method is used to get from Native code to be send to JS code
        /// </summary>
        /// <returns></returns>
        public string getIndustryName(string browserInstanceId = "")
        {
            String sData = string.Empty;
            try
            {
                sData = DTMDispatch.Run(browserInstanceId, "getIndustryName", () => { return FEATURESBRIDGE.GetIndustryName(); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=getIndustryName, Severe_Error=False, Error_Message=getIndustryName caught exception :" + ex.Message);
            }
            return sData ?? string.Empty;
        }

        /// <summary>
        /// The method is used to get from Native code to be send to JS code
        /// </summary>
        /// <returns></returns>
        public string getBusType(string browserInstanceId = "")
        {
            String sData = string.Empty;
            try
            {
                sData = DTMDispatch.Run(browserInstanceId, "getBusType", () => { return FEATURESBRIDGE.GetCompanyType(); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=getBusType, Severe_Error=False, Error_Message=getBusType caught exception :" + ex.Message);
            }
            return sData ?? string.Empty;
        }

        /// <summary>
        /// The method is used to get from Native code to be send to JS code
        /// </summary>
        /// <returns></returns>
        public String getMD5Checksum(string strFilePath)
        {
            string md5Checksum = string.Empty;
            try
            {
                md5Checksum = new ManagedCommon.Utils.ComputeMD5Hash().GetFileContentMD5HashForAwsS3Upload(strFilePath);
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=getMD5Checksum, Severe_Error=False, Error_Message=getMD5Checksum caught exception :" + ex.Message);
            }
            return md5Checksum;
        }

        /// <summary>
        /// The method is used to get from Native code to be send to JS code
        /// </summary>
        /// <returns></returns>
        public long getFileSize(string strFilePath)
        {
            long fileSize = 0;
            try
            {
                fileSize = new FileInfo(strFilePath).Length;
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=getFileSize, Severe_Error=False, Error_Message=getFileSize caught exception :" + ex.Message);
            }
            return fileSize;
        }

        /// <summary>
        /// This method updates upload status in QBDT
        /// </summary>
        /// <param name="status"></param>
        public void updateUploadStatus(int status, string browserInstanceId = "")
        {
            try
            {
                DTMDispatch.OnUI(DTMDispatch.Resolve(browserInstanceId), "updateUploadStatus", () => { FEATURESBRIDGE.UpdateUploadStatusToQBDT(status); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=updateUploadStatus, Severe_Error=False, Error_Message=updateUploadStatus caught exception :" + ex.Message);
            }
        }

        /// <summary>
        /// Gets Bulk Migration Desktop version.
        /// </summary>
        /// <returns></returns>
        public string bulkMigrationDtVersion()
        {
            return "1.0.0";
        }


        /// <summary>
        /// Initializes Bundle Encryption keys in ECS for QBDT.
        /// </summary>
        /// <returns></returns>
        public bool bmInitializeEncryptionKeys(string browserInstanceId = "")
        {
            bool bResult = false;
            try
            {
                bResult = DTMDispatch.Run(browserInstanceId, "bmInitializeEncryptionKeys", () => { return FEATURESBRIDGE.BMInitializeEncryptionKeys(); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("BulkMigration::Error - MethodName=bmInitializeEncryptionKeys, Severe_Error=True, Error_Message=DTMBusinessLogic::bmInitializeEncryptionKeys caught exception :" + ex.Message);
            }

            return bResult;
        }

        /// <summary>
        /// Encrypts the given data using BM encrypton key.
        /// </summary>
        public string bmEncryptData(string toBeEncrypted)
        {
            string result = null;

            try
            {
                result = FEATURESBRIDGE.BMEncryptData(toBeEncrypted);
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("BulkMigration::Error - MethodName=bmEncryptData, Severe_Error=True, Error_Message=DTMBusinessLogic::bmEncryptData caught exception :" + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// CyclicId helps to determine whether data pushed to Explode API or GetProductPath API
        /// for the purpose of data encryption.
        /// </summary>
        public bool bmSetCyclicExpId(string cyclicExpId, string browserInstanceId = "")
        {
            try
            {
                return DTMDispatch.Run(browserInstanceId, "bmSetCyclicExpId", () => { return FEATURESBRIDGE.BMSetCyclicExpId(cyclicExpId); });
            }
            catch (Exception ex)
            {
                //We don't expect exception here, as cached value will be stored to be used by business logic.
                ManagedCommon.Utils.Tracing.TraceMessage.Error("BulkMigration::Error - MethodName=bmSetCyclicExpId, Severe_Error=True, Error_Message=DTMBusinessLogic::bmSetCyclicExpId caught exception :" + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// This flag determines weather the migration unit is for an external accountant or not.
        /// </summary>
        /// <returns>true if migration unit belongs to an external accountant financial report user</returns>
        public bool bmIsExtAccountant(string browserInstanceId = "")
        {
            bool isExtAct = false;
            try
            {
                isExtAct = DTMDispatch.Run(browserInstanceId, "bmIsExtAccountant", () => { return FEATURESBRIDGE.BMIsExtAccountant(); });
            }
            catch (Exception ex)
            {
                //We don't expect exception here, as cached value will be stored to be used by business logic.
                ManagedCommon.Utils.Tracing.TraceMessage.Error("BulkMigration::Error - MethodName=bmIsExtAccountant, Severe_Error=True, Error_Message=DTMBusinessLogic::bmIsExtAccountant caught exception :" + ex.Message);
            }
            return isExtAct;
        }

        /// <summary>
        /// This flag is used to determine whether security admins are also migrating.
        /// </summary>
        /// <returns>true if migrate security admins option is selected.</returns>
        public bool bmIsSecAdmin(string browserInstanceId = "")
        {
            bool isSecAdmin = false;
            try
            {
                isSecAdmin = DTMDispatch.Run(browserInstanceId, "bmIsSecAdmin", () => { return FEATURESBRIDGE.BMIsSecAdmin(); });
            }
            catch (Exception ex)
            {
                //We don't expect exception here, as cached value will be stored to be used by business logic.
                ManagedCommon.Utils.Tracing.TraceMessage.Error("BulkMigration::Error - MethodName=bmIsSecAdmin, Severe_Error=True, Error_Message=DTMBusinessLogic::bmIsSecAdmin caught exception :" + ex.Message);
            }
            return isSecAdmin;
        }

        /// <summary>
        /// For a non accountant preference it uses UserPermission tool to derive the UserPermissionSet.
        /// For accountant preference it gets the user permission set used by the user in 
        /// QBO (cached during OAuth purchase key blob).
        /// </summary>
        /// <returns>String representing the serialized UserPermission set.</returns>
        public string bmGetUserPermissionSet(string browserInstanceId = "")
        {
            string serializedPermissionSet = null;
            try
            {
                serializedPermissionSet = DTMDispatch.Run(browserInstanceId, "bmGetUserPermissionSet", () => { return FEATURESBRIDGE.BMGetUserPermissionSet(); });
            }
            catch (Exception ex)
            {
                //We don't expect exception here, as cached value will be stored to be used by business logic.
                ManagedCommon.Utils.Tracing.TraceMessage.Error("BulkMigration::Error - MethodName=BMGetUserPermissionSet, Severe_Error=True, Error_Message=DTMBusinessLogic::BMGetUserPermissionSet caught exception :" + ex.Message);
            }
            return serializedPermissionSet;
        }

        /// <summary>
        /// Determines if client needs to encrypt BM data. True if flag is enabled in DCE, false otherwise.
        /// </summary>
        /// <returns>True if flag enabled in DCE, false otherwise.</returns>
        public bool bmIsDTMEncryptionEnabled(string browserInstanceId = "")
        {
            bool bResult = false;
            try
            {
                bResult = DTMDispatch.Run(browserInstanceId, "bmIsDTMEncryptionEnabled", () => { return FEATURESBRIDGE.BMIsDTMEncryptionEnabled(); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("BulkMigration::Error - MethodName=BMIsDTMEncryptionEnabled, Severe_Error=True, Error_Message=DTMBusinessLogic::BMIsDTMEncryptionEnabled caught exception :" + ex.Message);
            }

            return bResult;
        }

        /// <summary>
        /// Determines if any B2B PII/non-PII field encrypt failed while encrypting bundle in DTM
        /// </summary>
        /// <returns>True if encryption failed for any feature</returns>
        public bool bmDidEncryptionFailForAnyField()
        {
            bool bEncryptionFailed = true;
            try
            {
                bEncryptionFailed = FEATURESBRIDGE.BMDidEncryptionFailForAnyField();
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("BulkMigration::Error - MethodName=BMDidEncryptionFailForAnyField, Severe_Error=True, Error_Message=DTMBusinessLogic::BMDidEncryptionFailForAnyField caught exception :" + ex.Message);
            }
            return bEncryptionFailed;
        }

        /// <summary>
        /// This method checks pending migration type in the following priority
        /// 1. Sandbox
        /// 2. SAT
        /// </summary>
        /// <returns></returns>
        public bool isSATMigrationPending(string browserInstanceId = "")
        {
            try
            {
                return DTMDispatch.Run(browserInstanceId, "isSATMigrationPending", () => { return FEATURESBRIDGE.IsSATMigrationPending(); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=isMigrationPending, Severe_Error=False, Error_Message=isMigrationPending caught exception :" + ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Gets the version of the BM flow v1 or v2
        /// </summary>
        public string bmGetBulkMigrationVersion()
        {
            string result;
            String strConfig = Common.ConfigHelper.GetValueFromDCE(DTMConsts.DCEBulkMigrationBaseKey, DTMConsts.DCENewBulkMigrationFlowEnabled);
            if (strConfig == "0")
            {
                result = "V1";
                return result;
            }
            result = "V2";
            return result;
        }

        /// <summary>
        /// This method updates the BatchMigrationV2 status to in progress and for
        /// the first time generates the experiment ID.
        /// When true is passed and the experiment ID is not created yet, generate it here.
        /// It can be overwritten to the same value if the value is already there.
        /// When false is passed just make it blank as it is the case when we are leaving the screen to go back
        /// to the origingal FSD.
        /// </summary>
        /// <param name="value"></param>
        public void bmSetBatchMigrationV2InProgress(bool value, string browserInstanceId = "")
        {
            try
            {
                DTMDispatch.OnUI(DTMDispatch.Resolve(browserInstanceId), "bmSetBatchMigrationV2InProgress", () =>
                {
                    if (value)
                    {
                        if (bmGetBatchMigrationV2ExpId() == "")
                        {
                            FEATURESBRIDGE.SetBatchMigrationV2ExpId(System.Guid.NewGuid().ToString());
                        }
                    }
                    else
                    {
                        FEATURESBRIDGE.SetBatchMigrationV2ExpId("");
                    }
                });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=bmSetBatchMigrationV2InProgress, Severe_Error=False, Error_Message=bmSetBatchMigrationV2InProgress caught exception :" + ex.Message);
            }
        }

        /// <summary>
        /// Gets th BatchMigrationV2 in progress status.
        /// </summary>
        /// <returns></returns>
        public bool bmGetBatchMigrationV2InProgress(string browserInstanceId = "")
        {
            try
            {
                return DTMDispatch.Run(browserInstanceId, "bmGetBatchMigrationV2InProgress", () => { return FEATURESBRIDGE.GetBatchMigrationV2InProgress(); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=bmGetBatchMigrationV2InProgress, Severe_Error=False, Error_Message=bmGetBatchMigrationV2InProgress caught exception :" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Gets the BatchMigrationV2 experiment Id.
        /// </summary>
        /// <returns></returns>
        public string bmGetBatchMigrationV2ExpId(string browserInstanceId = "")
        {
            try
            {
                return DTMDispatch.Run(browserInstanceId, "bmGetBatchMigrationV2ExpId", () => { return FEATURESBRIDGE.GetBatchMigrationV2ExpId(); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("DesktopMigration::Error - MethodName=bmGetBatchMigrationV2ExpId, Severe_Error=False, Error_Message=bmGetBatchMigrationV2ExpId caught exception :" + ex.Message);
            }
            return "";

        }

        public string bmGetHostedEnvironment()
        {
            string hostingProviderName = "";
            try
            {
                hostingProviderName = Environment.GetEnvironmentVariable("HOSTING_PROVIDER_NAME");
                return hostingProviderName; //End of the Method
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("BulkMigration::Error - MethodName=bmDeleteAllFiles, Error_Message=DTMBusinessLogic::bmDeleteAllFiles caught exception :" + ex.Message);
            }
            return hostingProviderName;
        }
        /// <summary>
        /// Get migration is in progress
        /// </summary>
        public bool isSandboxMigrationInProgress(string browserInstanceId = "")
        {
            try
            {
                return DTMDispatch.Run(browserInstanceId, "isSandboxMigrationInProgress", () => { return FEATURESBRIDGE.GetSandboxMigrationInProgress(); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("SandboxMigration::Failed to get migration is in progress " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Set migration state
        /// </summary>
        /// <param name="value"></param>
        public void setSandboxMigrationInProgress(bool value, string browserInstanceId = "")
        {
            try
            {
                DTMDispatch.OnUI(DTMDispatch.Resolve(browserInstanceId), "setSandboxMigrationInProgress", () => { FEATURESBRIDGE.SetSandboxMigrationInProgress(value); });
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("SandboxMigration::Failed to set migration state " + ex.Message);
            }
        }
    }
}
