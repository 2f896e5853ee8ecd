/*
 * Exposes the snap-and-store operations to browser-hosted script as the JS-native object
 * "SNSNative". Each public method forwards to SNSProxyToNativeMethods, either on the calling
 * thread or on the UI thread of the browser control found by browserInstanceId, which it blocks on
 * until the call finishes. String-returning methods first set their result to an
 * SNSBusinessLogicError message, so any exception is traced and that error text is returned. The
 * attach and create methods may write a base64 attachment to the temp folder, put its path into
 * the JSON param, call native code, and then delete the file. Two static fields cache a config
 * setting for all instances, and that setting can turn the deletion off.
 */
namespace QuickBooks.AppShell.Plugins.SASPlugin
{
    using ManagedCommon.Utils.Tracing;
    using Newtonsoft.Json;
    using QuickBooks.Browser;
    using QuickBooks.AppShell.Plugins.Common;
    using System;
    using System.IO;
    using System.Text;
    using System.Windows.Controls;
    using ROAHelper.Utils;

    // This class is registered as a JS-Native object.
    [AppShellJSObject("SNSNative", PluginId = "SASPlugin")]
    class SNSBusinessLogic : CommonBusinessLogic
    {
        /// <summary>
        /// Cached result of the config lookup, shared by all instances for the life of the process.
        /// It is true only when DELETE_FILE_ENABLED parses to 0.
        /// </summary>
        private static bool deleteAttachFileDisabled = false;
        /// <summary>
        /// Set only after a lookup finishes without throwing, so later calls return the cached flag
        /// without asking ConfigEngine again. After a failed lookup it stays false, and the next
        /// call tries again.
        /// </summary>
        private static bool deleteAttachFileDCERead = false;

        /// <summary>
        /// Reports whether deleting temp attachments is switched off. A missing, empty or nonzero
        /// value leaves deletion on: "0" gives true, while "1" or "" gives false. A non-numeric
        /// value such as "abc" makes Convert.ToInt32 throw. That exception is logged, false is
        /// returned, and the lookup is repeated on the next call.
        /// </summary>
        private bool IsDeleteAttachFileDisabled()
        {
            try
            {
                if (deleteAttachFileDCERead)
                {
                    return deleteAttachFileDisabled;
                }

                string deleteAttachFileDCE = ManagedConfigEngine.ConfigEngine.Instance.GetValue(
                        "SNAP_AND_STORE", "DELETE_FILE_ENABLED");

                if (string.IsNullOrEmpty(deleteAttachFileDCE) == false && Convert.ToInt32(deleteAttachFileDCE) == 0)
                {
                    deleteAttachFileDisabled = true;
                }
                deleteAttachFileDCERead = true;
            }
            catch (Exception ex)
            {
                TraceMessage.Error("SnapAndStore::IsDeleteAttachFileDisabled - Error checking IsDeleteAttachFileDisabled Exception:" + ex.Message);
            }
            return deleteAttachFileDisabled;
        }

        /// <summary>
        /// Tells whether a path, once made absolute, lies under the current user's temp directory.
        /// GetFullPath resolves relative paths against the working directory and collapses ".."
        /// segments first, so "x\..\..\y" is judged by where it really lands. The comparison
        /// ignores case. An invalid or null path makes GetFullPath throw, so callers wrap this in
        /// try/catch.
        /// </summary>
        private static bool IsInTempFolder(string path)
        {
            string baseDir = Path.GetFullPath(Path.GetTempPath());
            // The trailing separator stops a sibling folder from matching as a prefix. With a base
            // of "C:\Temp\", the path "C:\Temp2\a.pdf" is rejected, while a bare "C:\Temp" base
            // would accept it.
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Removes an attachment file after the native call has used it. It deletes only when the
        /// config does not disable deletion, the file exists, and the path resolves under the temp
        /// folder. An empty path deletes nothing because File.Exists("") is false. A null path
        /// makes Replace throw, and that exception is caught and traced like any other failure.
        /// </summary>
        public void DeleteAttachedFile(string filePath)
        {
            try
            {
                if (IsDeleteAttachFileDisabled() == false)
                {
                    // This reverses the backslash-to-slash swap done before the path went into the
                    // JSON param, so the path is back in Windows form before the existence and
                    // folder checks.
                    filePath = filePath.Replace("/", "\\");

                    // File.Exists is evaluated first, so the temp-folder check runs only for files
                    // that are really present.
                    if (File.Exists(filePath) && IsInTempFolder(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("SnapAndStore::DeleteAttachFile - Error deleting the attached file. Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Decodes base64String and writes the bytes into the temp folder under attachFileName. On
        /// success it replaces the contents of filePath with the full path written and returns
        /// true. Invalid base64 throws FormatException, which is caught; the method then returns
        /// false and leaves filePath untouched. A false result tells callers to stop before any
        /// native call.
        /// </summary>
        public bool SaveAttachFileToDisk(string base64String, string attachFileName, StringBuilder filePath)
        {
            try
            {
                byte[] fileBytes = Convert.FromBase64String(base64String);

                // Path.Combine returns a rooted second argument unchanged, so an absolute
                // attachFileName is caught only by the temp-folder check below.
                string file = Path.Combine(System.IO.Path.GetTempPath(), attachFileName);

                if (File.Exists(file))
                {
                    // On a name clash a local timestamp, from year down to milliseconds (17
                    // digits), is inserted before the extension. For example, "receipt.pdf"
                    // becomes "receipt_" plus those digits plus ".pdf", so the existing file is
                    // left alone.
                    file = Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileNameWithoutExtension(attachFileName) + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + Path.GetExtension(attachFileName));
                }

                // This check runs after the final name is chosen, so both the plain name and the
                // timestamped name are validated. A name such as "..\..\x.pdf" that escapes the
                // temp folder returns false before anything is written.
                if (!IsInTempFolder(file))
                {
                    TraceMessage.Error("SNSBusinessLogic.SaveAttachFileToDisk() - Attach file name resolves outside the temp folder");
                    return false;
                }

                File.WriteAllBytes(file, fileBytes);

                // The existence check after writing confirms the file is on disk before the caller
                // is given its path. Clear ensures the builder holds only this one path even if
                // the caller reused it.
                if (File.Exists(file))
                {
                    filePath.Clear();
                    filePath.Append(file);
                    return true;
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SaveAttachFileToDisk() - Error saving the attach file to disk" + ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// These three delegate shapes (no argument, a string, an int) each match one SNSDispatcher
        /// overload. They let the proxy methods be passed as method groups.
        /// </summary>
        protected delegate string SNSDispatcherDelgate();
        protected delegate string SNSDispatcherTxnDelgate(string param);
        protected delegate string SNSDispatcherGetUserAccDelgate(int mType);

        /// <summary>
        /// Runs the delegate synchronously through the Dispatcher of the browser control registered
        /// under browserInstanceId. The anonymous method's closure carries the result back. If no
        /// control is found, the delegate is not run and SNSGetUserControlError is returned. An
        /// exception thrown inside the delegate is rethrown by Dispatcher.Invoke to the caller,
        /// whose catch block traces it.
        /// </summary>
        protected string SNSDispatcher(string browserInstanceId, SNSDispatcherDelgate snsDispatcherMethod)
        {
            string retValue = String.Empty;
            UserControl userCtrl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
            if (userCtrl != null)
            {
                userCtrl.Dispatcher.Invoke(delegate
                {
                    retValue = snsDispatcherMethod();
                }
                    );
            }
            else
            {
                retValue = SNSProxyToNativeMethods.SNSGetUserControlError();
            }
            return retValue;
        }

        // SNS Dispatcher with Txn Object
        protected string SNSDispatcher(string browserInstanceId, SNSDispatcherTxnDelgate snsDispatcherMethod, string param)
        {
            // This overload matches the one above, except that param is captured by the closure
            // and passed to the delegate on the UI thread.
            string retValue = String.Empty;
            UserControl userCtrl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
            if (userCtrl != null)
            {
                userCtrl.Dispatcher.Invoke(delegate
                {
                    retValue = snsDispatcherMethod(param);
                }
                    );
            }
            else
            {
                retValue = SNSProxyToNativeMethods.SNSGetUserControlError();
            }
            return retValue;
        }

        // SNS Dispatcher with Name Type
        protected string SNSDispatcher(string browserInstanceId, SNSDispatcherGetUserAccDelgate snsDispatcherMethod, int mType)
        {
            // This overload matches the first one, except that the int type code (a name or
            // account type) is captured and passed through on the UI thread.
            string retValue = String.Empty;
            UserControl userCtrl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
            if (userCtrl != null)
            {
                userCtrl.Dispatcher.Invoke(delegate
                {
                    retValue = snsDispatcherMethod(mType);
                }
                    );
            }
            else
            {
                retValue = SNSProxyToNativeMethods.SNSGetUserControlError();
            }
            return retValue;
        }

        /// <summary>
        /// Creates a grant for offeringId using the realm and user ids from the proxy. It maps the
        /// three grant outcomes to text and wraps that text in a status message along with the
        /// numeric enum code. The first argument is "Success" for every outcome, including failure,
        /// so callers must read the text or the code to tell the outcomes apart.
        /// </summary>
        private String SNSCreateGrantInternal (string offeringId)
        {
            string realmId = SNSProxyToNativeMethods.GetRealmId();
            string iamUserId = SNSProxyToNativeMethods.GetIAMUserId();
            OfferingGrantIDStatus result = SNSProxyToNativeMethods.CreateGrantforOffering(realmId, iamUserId, offeringId);

            string returnValue;
            if (result == OfferingGrantIDStatus.Created)
            {
                returnValue = "Grant created successfully";
            }
            else if (result == OfferingGrantIDStatus.Exists)
            {
                returnValue = "Grant already exists";
            }
            else
            {
                returnValue = "Grant creation failed";
            }

            return SNSBusinessLogicStatus.getSNSBusinessLogicStatusMsg("Success", returnValue, ((int)result).ToString());
        }
        /// <summary>
        /// Creates the grant either directly or on the UI thread of the browser control. Unlike
        /// SNSDispatcher, a missing control does not produce SNSGetUserControlError. The method
        /// falls through to the generic grant error instead, which is also what it returns after
        /// any exception.
        /// </summary>
        public String SNSCreateGrant(string browserInstanceId, bool callOnDispatcher, string offeringId)
        {
            String retVal;
            // The default message is built before the try block so that both the catch path and
            // the missing-control path can return it.
            String defaultRetVal = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while creating the grant for sns", SNSBusinessLogicErrorCode.SNSCreateGrantError);
            try
            {
                if (callOnDispatcher == false)
                {
                    return SNSCreateGrantInternal (offeringId);
                }
                else // Dispatcher condition
                {
                    UserControl dispatcherCtrl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                    if (dispatcherCtrl != null)
                    {
                        retVal = String.Empty;
                        dispatcherCtrl.Dispatcher.Invoke(delegate
                        {
                            retVal = SNSCreateGrantInternal(offeringId);
                        }
                        );
                        return retVal;
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSCreateGrant() - Error in grant creation" + ex.ToString());
            }
            return defaultRetVal;
        }

        /// <summary>
        /// Returns the proxy's result. It returns false when the dispatcher path finds no control
        /// or when anything throws, so false does not by itself mean the native side refused. The
        /// int is cast to SNSFeatures without a range check, and C# allows any int value in an enum
        /// cast.
        /// </summary>
        public bool SetSNSFeatureFlagToDB(string browserInstanceId, bool callOnDispatcher, bool isActive, int snsFeature)
        {
            bool retVal = false;
            try
            {
                if (callOnDispatcher == false)
                {
                    retVal = SNSProxyToNativeMethods.SetSNSFeatureFlagToDB(isActive, (SNSFeatures)snsFeature);
                }
                else // Dispatcher condition
                {
                    UserControl dispatcherCtrl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                    if (dispatcherCtrl != null)
                    {
                        dispatcherCtrl.Dispatcher.Invoke(delegate
                        {
                            retVal = SNSProxyToNativeMethods.SetSNSFeatureFlagToDB(isActive, (SNSFeatures)snsFeature);
                        }
                        );
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SetSNSFeatureFlagToDB() - Error in setting sns feature flag" + ex.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Returns true only when the proxy reports the feature as used. A missing control or an
        /// exception also yields false, so "not used" and "could not check" look the same to the
        /// caller.
        /// </summary>
        public bool IsSNSFeatureUsed(string browserInstanceId, bool callOnDispatcher, int snsFeature)
        {
            bool retValue = false;

            try
            {
                if (callOnDispatcher == false)
                {
                    retValue = SNSProxyToNativeMethods.IsSNSFeatureUsed((SNSFeatures)snsFeature);
                }
                else // Dispatcher condition
                {
                    UserControl dispatcherCtrl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                    if (dispatcherCtrl != null)
                    {
                        dispatcherCtrl.Dispatcher.Invoke(delegate
                        {
                            retValue = SNSProxyToNativeMethods.IsSNSFeatureUsed((SNSFeatures)snsFeature);
                        }
                        );
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.IsSnapAndStoreUsed() - Error in checking if sns feature is used" + ex.ToString());
            }
            return retValue;
        }

        /// <summary>
        /// This function passes the SNS plugin version to the SNS UI
        /// </summary>
        /// <returns>SNS plugin version</returns>
        public string SNSPluginVersion()
        {
            return "4.0";
        }

        /// <summary>
        /// GetPersonasOfRealm fills strPersonas through a ref argument. The result replaces the
        /// preset error message only when the proxy returns true. On the dispatcher path the
        /// anonymous method captures both locals, so its writes are visible here after Invoke
        /// returns. A missing control leaves the personas error message in place.
        /// </summary>
        public string SNSGetPersonasOfRealm(string browserInstanceId, bool callOnDispatcher)
        {
            string strPersonas;
            string retVal = String.Empty;
            try
            {
                // Resetting strPersonas inside the try block means the ref call starts from an
                // empty string on both paths.
                strPersonas = String.Empty;
                retVal = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.GetPersonasOfRealmError);

                if (callOnDispatcher == false)
                {
                    if (SNSProxyToNativeMethods.GetPersonasOfRealm(ref strPersonas) == true)
                    {
                        retVal = strPersonas;
                    }
                }
                else
                {
                    UserControl dispatcherCtrl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                    if (dispatcherCtrl != null)
                    {
                        dispatcherCtrl.Dispatcher.Invoke(delegate
                        {
                            if (SNSProxyToNativeMethods.GetPersonasOfRealm(ref strPersonas) == true)
                            {
                                retVal = strPersonas;
                            }
                        }
                       );
                    }
                }

            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSGetPersonasOfRealm() - Error while getting personas for the current realm :" + ex.ToString());
            }

            return retVal;
        }

        /// <summary>
        /// This is the pattern shared by the getters that follow. The preset error is replaced by
        /// the proxy's string on the direct path or by SNSDispatcher's result on the UI-thread
        /// path. An unknown browser id therefore returns SNSGetUserControlError, and a throwing
        /// proxy call leaves the preset error.
        /// </summary>
        public string SNSGetClosingDate(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;
            try
            {
                retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.SNSNativeMethodError);

                if (callOnDispatcher == false)
                {
                    retValue = SNSProxyToNativeMethods.SNSGetClosingDate();
                }
                else
                {
                    SNSDispatcherDelgate dispatcherDelgate = new SNSDispatcherDelgate(SNSProxyToNativeMethods.SNSGetClosingDate);
                    retValue = SNSDispatcher(browserInstanceId, dispatcherDelgate);
                }

            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSGetClosingDate() - Error while getting current closing date" + ex.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// This follows the same pattern as SNSGetClosingDate, using the no-argument init-data
        /// proxy call.
        /// </summary>
        public string SNSGetInitData(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;
            try
            {
                retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.SNSNativeMethodError);

                if (callOnDispatcher == false)
                {
                    retValue = SNSProxyToNativeMethods.SNSGetInitData();
                }
                else
                {
                    SNSDispatcherDelgate dispatcherDelgate = new SNSDispatcherDelgate(SNSProxyToNativeMethods.SNSGetInitData);
                    retValue = SNSDispatcher(browserInstanceId, dispatcherDelgate);
                }

            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSGetInitData() - Error while getting Init data" + ex.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// Vendors and jobs use the same proxy method, SNSGetUserData. The two differ only in the
        /// SNSNameType code passed as an int; here it is SAS_VENDOR.
        /// </summary>
        public string SNSGetVendors(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;
            int nameType = (int)SNSNameType.SAS_VENDOR;
            try
            {
                retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.SNSNativeMethodError);

                if (callOnDispatcher == false)
                {
                    retValue = SNSProxyToNativeMethods.SNSGetUserData(nameType);
                }
                else
                {
                    SNSDispatcherGetUserAccDelgate dispatcherDelgate = new SNSDispatcherGetUserAccDelgate(SNSProxyToNativeMethods.SNSGetUserData);

                    retValue = SNSDispatcher(browserInstanceId, dispatcherDelgate, nameType);
                }

            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSGetVendors() - Error while getting vendor data" + ex.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// This matches SNSGetVendors except that it passes the SAS_JOBS name type.
        /// </summary>
        public string SNSGetJobs(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;
            int nameType = (int)SNSNameType.SAS_JOBS;
            try
            {
                retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.SNSNativeMethodError);

                if (callOnDispatcher == false)
                {
                    retValue = SNSProxyToNativeMethods.SNSGetUserData(nameType);
                }
                else
                {
                    SNSDispatcherGetUserAccDelgate dispatcherDelgate = new SNSDispatcherGetUserAccDelgate(SNSProxyToNativeMethods.SNSGetUserData);

                    retValue = SNSDispatcher(browserInstanceId, dispatcherDelgate, nameType);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSGetJobs() - Error while getting jobs data" + ex.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// Classes use a no-argument proxy call, so the plain SNSDispatcherDelgate overload is
        /// used.
        /// </summary>
        public string SNSGetClasses(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;
            try
            {
                retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.SNSNativeMethodError);

                if (callOnDispatcher == false)
                {
                    retValue = SNSProxyToNativeMethods.SNSGetClassesData();
                }
                else
                {
                    SNSDispatcherDelgate dispatcherDelgate = new SNSDispatcherDelgate(SNSProxyToNativeMethods.SNSGetClassesData);
                    retValue = SNSDispatcher(browserInstanceId, dispatcherDelgate);
                }

            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSGetClasses() - Error while getting classes data" + ex.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// The bank, credit-card and chart-of-accounts getters all call SNSGetAccountsData. They
        /// differ only in the SNSAccountType code; here it is SAS_BANK.
        /// </summary>
        public string SNSGetBankAccounts(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;
            int accountType = (int)SNSAccountType.SAS_BANK;
            try
            {
                retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.SNSNativeMethodError);

                if (callOnDispatcher == false)
                {
                    retValue = SNSProxyToNativeMethods.SNSGetAccountsData(accountType);
                }
                else
                {
                    SNSDispatcherGetUserAccDelgate dispatcherDelgate = new SNSDispatcherGetUserAccDelgate(SNSProxyToNativeMethods.SNSGetAccountsData);

                    retValue = SNSDispatcher(browserInstanceId, dispatcherDelgate, accountType);
                }

            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSGetBankAccounts() - Error while getting bank account data" + ex.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// This matches SNSGetBankAccounts with the SAS_CC account type.
        /// </summary>
        public string SNSGetCCAccounts(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;
            int accountType = (int)SNSAccountType.SAS_CC;
            try
            {
                retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.SNSNativeMethodError);

                if (callOnDispatcher == false)
                {
                    retValue = SNSProxyToNativeMethods.SNSGetAccountsData(accountType);
                }
                else
                {
                    SNSDispatcherGetUserAccDelgate dispatcherDelgate = new SNSDispatcherGetUserAccDelgate(SNSProxyToNativeMethods.SNSGetAccountsData);

                    retValue = SNSDispatcher(browserInstanceId, dispatcherDelgate, accountType);
                }

            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSGetCCAccounts() - Error while getting credit card data" + ex.ToString());
            }

            return retValue;
        }


        /// <summary>
        /// The chart of accounts is requested with the SAS_EXPENSE account type, so this getter
        /// returns whatever the proxy gives for that type.
        /// </summary>
        public string SNSGetChartOfAccounts(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;
            int accountType = (int)SNSAccountType.SAS_EXPENSE;
            try
            {
                retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.SNSNativeMethodError);

                if (callOnDispatcher == false)
                {
                    retValue = SNSProxyToNativeMethods.SNSGetAccountsData(accountType);
                }
                else
                {
                    SNSDispatcherGetUserAccDelgate dispatcherDelgate = new SNSDispatcherGetUserAccDelgate(SNSProxyToNativeMethods.SNSGetAccountsData);

                    retValue = SNSDispatcher(browserInstanceId, dispatcherDelgate, accountType);
                }

            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSGetChartOfAccounts() - Error while getting chart of accounts data" + ex.ToString());
            }

            return retValue;
        }


        /// <summary>
        /// The param string is passed unchanged to the native matching call. This method neither
        /// parses nor validates it.
        /// </summary>
        public string SNSGetMatchedTxns(string browserInstanceId, bool callOnDispatcher, string param)
        {
            string retValue = string.Empty;
            try
            {
                retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.SNSNativeMethodError);

                if (callOnDispatcher == false)
                {
                    retValue = SNSProxyToNativeMethods.SNSGetMatchingTxns(param);
                }
                else
                {
                    SNSDispatcherTxnDelgate dispatcherDelgate = new SNSDispatcherTxnDelgate(SNSProxyToNativeMethods.SNSGetMatchingTxns);
                    retValue = SNSDispatcher(browserInstanceId, dispatcherDelgate, param);
                }

            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSGetMatchedTxns() - Error while getting match transaction" + ex.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// This matches SNSGetMatchedTxns but calls the batch variant of the proxy with the same
        /// unmodified param.
        /// </summary>
        public string SNSGetMatchedForBatchTxns(string browserInstanceId, bool callOnDispatcher, string param)
        {
            string retValue = string.Empty;
            try
            {
                retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.SNSNativeMethodError);

                if (callOnDispatcher == false)
                {
                    retValue = SNSProxyToNativeMethods.SNSGetMatchingTxnsForBatch(param);
                }
                else
                {
                    SNSDispatcherTxnDelgate dispatcherDelgate = new SNSDispatcherTxnDelgate(SNSProxyToNativeMethods.SNSGetMatchingTxnsForBatch);
                    retValue = SNSDispatcher(browserInstanceId, dispatcherDelgate, param);
                }

            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSGetMatchedForBatchTxns() - Error while getting batch match transaction" + ex.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// In this variant the attachment is already on disk, and its path is carried in the param
        /// JSON as DocPath. The method reads that path first so it can clean up afterwards. Invalid
        /// JSON throws before any native call, which leaves filePath empty and returns the preset
        /// error.
        /// </summary>
        public string SNSAttachDocToTxnV2(string browserInstanceId, bool callOnDispatcher, string param)
        {
            String retValue = String.Empty;
            string filePath = String.Empty;

            try
            {
                retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.SNSNativeMethodError);
                // The dynamic result lets DocPath be read by name without a typed model. The full
                // param, not just the path, is what goes to the native call.
                dynamic jObj = JsonConvert.DeserializeObject(param);
                filePath = (string)jObj.DocPath;

                if (callOnDispatcher == false)
                {
                    retValue = SNSProxyToNativeMethods.SNSAttachDocToTxn(param);
                }
                else
                {
                    SNSDispatcherTxnDelgate dispatcherDelgate = new SNSDispatcherTxnDelgate(SNSProxyToNativeMethods.SNSAttachDocToTxn);
                    retValue = SNSDispatcher(browserInstanceId, dispatcherDelgate, param);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSAttachDocToTxnV2() - Error attaching doc to transaction" + ex.ToString());
            }

            // The delete sits outside the try block, so it runs whether the native call succeeded,
            // failed or threw. It still removes only an existing file under the temp folder.
            DeleteAttachedFile(filePath);

            return retValue;
        }

        /// <summary>
        /// This variant receives the file content as base64 along with a file name. When both are
        /// non-empty, the file is saved to temp and its path is written into param wherever "$$$"
        /// appears. If either is empty, param is passed unchanged and the later delete has nothing
        /// to do. A failed save returns FileCreationError at once, without calling native code.
        /// </summary>
        public string SNSAttachDocToTxn(string browserInstanceId, bool callOnDispatcher, string base64String, string attachFileName, string param)
        {
            String retValue = String.Empty;
            string filePath = String.Empty;

            if ((String.IsNullOrEmpty(base64String) == false) && (String.IsNullOrEmpty(attachFileName) == false))
            {
                StringBuilder sbFilePath = new StringBuilder();
                if (SaveAttachFileToDisk(base64String, attachFileName, sbFilePath))
                {
                    filePath = sbFilePath.ToString();
                    // StringBuilder.Replace changes the builder in place. filePath was copied just
                    // before this, so it keeps the backslash form that DeleteAttachedFile checks.
                    // For example, C:\Temp\r.pdf becomes C:/Temp/r.pdf inside param, while
                    // filePath stays C:\Temp\r.pdf.
                    sbFilePath = sbFilePath.Replace("\\", "/");
                    // Every "$$$" in param is replaced, so the saved path appears at each place
                    // the caller marked.
                    param = param.Replace("$$$", sbFilePath.ToString());
                }
                else
                {
                    retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.FileCreationError);
                    return retValue;
                }
            }

            try
            {
                retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.SNSNativeMethodError);

                if (callOnDispatcher == false)
                {
                    retValue = SNSProxyToNativeMethods.SNSAttachDocToTxn(param);
                }
                else
                {
                    SNSDispatcherTxnDelgate dispatcherDelgate = new SNSDispatcherTxnDelgate(SNSProxyToNativeMethods.SNSAttachDocToTxn);
                    retValue = SNSDispatcher(browserInstanceId, dispatcherDelgate, param);
                }

            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSAttachDocToTxn() - Error attaching doc to transaction" + ex.ToString());
            }

            // Cleanup runs after both native success and failure. When no attachment was saved,
            // filePath is still empty and nothing is deleted.
            DeleteAttachedFile(filePath);

            return retValue;
        }

        /// <summary>
        /// This matches SNSAttachDocToTxnV2, taking DocPath from the JSON and deleting that file
        /// afterwards, except that it calls the native create-transaction method.
        /// </summary>
        public string SNSCreateNewTxnV2(string browserInstanceId, bool callOnDispatcher, string param)
        {
            string retValue = String.Empty;
            string filePath = String.Empty;

            try
            {
                retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.SNSNativeMethodError);

                dynamic jObj = JsonConvert.DeserializeObject(param);
                filePath = (string)jObj.DocPath;

                if (callOnDispatcher == false)
                {
                    retValue = SNSProxyToNativeMethods.SNSCreateNewTxn(param);
                }
                else
                {
                    SNSDispatcherTxnDelgate dispatcherDelgate = new SNSDispatcherTxnDelgate(SNSProxyToNativeMethods.SNSCreateNewTxn);
                    retValue = SNSDispatcher(browserInstanceId, dispatcherDelgate, param);
                }

            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSCreateNewTxnV2() - Error creating the transaction" + ex.ToString());
            }

            DeleteAttachedFile(filePath);

            return retValue;
        }

        /// <summary>
        /// This matches SNSAttachDocToTxn: it saves the base64 file to temp, substitutes its
        /// slash-form path for "$$$", calls native code, then deletes the file. The only difference
        /// is that it calls the native create-transaction method.
        /// </summary>
        public string SNSCreateNewTxn(string browserInstanceId, bool callOnDispatcher, string base64String, string attachFileName, string param)
        {
            String retValue = String.Empty;
            string filePath = String.Empty;

            if ((String.IsNullOrEmpty(base64String) == false) && (String.IsNullOrEmpty(attachFileName) == false))
            {
                StringBuilder sbFilePath = new StringBuilder();
                                
                if (SaveAttachFileToDisk(base64String, attachFileName, sbFilePath))
                {
                    filePath = sbFilePath.ToString();
                    sbFilePath = sbFilePath.Replace("\\", "/");
                    param = param.Replace("$$$", sbFilePath.ToString());
                }
                else
                {
                    retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.FileCreationError);
                    return retValue;
                }
            }
            try
            {
                retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.SNSNativeMethodError);

                if (callOnDispatcher == false)
                {
                    retValue = SNSProxyToNativeMethods.SNSCreateNewTxn(param);
                }
                else
                {
                    SNSDispatcherTxnDelgate dispatcherDelgate = new SNSDispatcherTxnDelgate(SNSProxyToNativeMethods.SNSCreateNewTxn);
                    retValue = SNSDispatcher(browserInstanceId, dispatcherDelgate, param);
                }

            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSCreateNewTxn() - Error creating the transaction" + ex.ToString());
            }

            DeleteAttachedFile(filePath);
            return retValue;
        }

        /// <summary>
        /// This forwards param unchanged to the native open-transaction call. It does no file
        /// handling, and on failure it returns the preset error or SNSGetUserControlError.
        /// </summary>
        public string SNSOpenTxnForm(string browserInstanceId, bool callOnDispatcher, string param)
        {
            string retValue = string.Empty;
            try
            {
                retValue = SNSBusinessLogicError.getSNSBusinessLogicErrorMsg("Error while calling SNS native method", SNSBusinessLogicErrorCode.SNSNativeMethodError);

                if (callOnDispatcher == false)
                {
                    retValue = SNSProxyToNativeMethods.SNSOpenTxn(param);
                }
                else
                {
                    SNSDispatcherTxnDelgate dispatcherDelgate = new SNSDispatcherTxnDelgate(SNSProxyToNativeMethods.SNSOpenTxn);
                    retValue = SNSDispatcher(browserInstanceId, dispatcherDelgate, param);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("SNSBusinessLogic.SNSOpenTxnForm() - Error opening the transaction" + ex.ToString());
            }

            return retValue;
        }
    }
}
