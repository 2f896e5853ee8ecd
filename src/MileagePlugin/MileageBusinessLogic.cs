/*
 * Connects calls from a browser-hosted mileage page to the native mileage proxy (MileageProxyToQB)
 * and the SDK utility, and returns their string, bool or int results. Most public methods take a
 * browserInstanceId and a callOnDispatcher flag. When the flag is false, the proxy runs on the
 * calling thread. When it is true, the call is marshalled onto the Dispatcher of the browser's
 * UserControl: string methods hand a typed delegate to a MileageDispatcher overload or
 * SDKDispatcher, while bool and int methods invoke an anonymous delegate inline. String methods
 * preload a NativeMethodError message, so a thrown exception, logged through TraceMessage, still
 * returns an error payload. Bool and int methods fall back to a fixed default instead.
 */
using System;
using QuickBooks.AppShell.Plugins.Common;
using System.Windows.Controls;
using ManagedCommon.Utils.Tracing;
using QuickBooks.Browser;
using Newtonsoft.Json;

namespace QuickBooks.AppShell.Plugins.MileagePlugin
{
    /// <summary>
    /// Registered through AppShellJSObject under the name "MileageNative", with PluginId bound to
    /// the pluginName constant below, so the attribute and the SDK calls share one identifier.
    /// </summary>
    [AppShellJSObject("MileageNative", PluginId = pluginName)]
    class MileageBusinessLogic : CommonBusinessLogic
    {
        /// <summary>
        /// Used both as the attribute's PluginId and as the app name passed to every SDK request,
        /// so changing it affects both.
        /// </summary>
        private const string pluginName = "MileagePlugin";
        /// <summary>
        /// Passed as the app id argument of QBSDKUtility.ExecuteSDKRequest, both directly and
        /// through SDKDispatcher.
        /// </summary>
        private const string pluginId = "qbdt-track-mileage";

        /// <summary>
        /// Forwards the vehicle payload in param unchanged to MileageProxyToQB.CreateVehicle and
        /// returns whatever string the proxy produces, or an error string.
        /// </summary>
        public string CreateVehicle(string browserInstanceId, bool callOnDispatcher, string param)
        {
            string retValue = string.Empty;

            try
            {
                // Set before any call so that if the proxy or the dispatcher throws, the catch
                // block leaves this error message as the result; a successful call overwrites it.
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                        BusinessLogicErrorCode.NativeMethodError);
                // With callOnDispatcher false the proxy runs on whatever thread invoked this
                // method, with no UI-thread marshalling.
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.CreateVehicle(param);
                }
                else
                {
                    // Wrapping the proxy method in the single-string delegate selects the
                    // MileageDispatcher overload that takes one param.
                    MileageDispatcherWriteDelgate writeDispatcherMethod = new MileageDispatcherWriteDelgate(MileageProxyToQB.CreateVehicle);

                    // If no browser control matches browserInstanceId, this returns the proxy's
                    // user-control error string rather than throwing.
                    retValue = MileageDispatcher(browserInstanceId, writeDispatcherMethod, param);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MileageBusinessLogic.CreateVehicle() - Error creating the vehicle" + ex.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// Same flow as CreateVehicle, but routes param to MileageProxyToQB.EditVehicle; on an
        /// exception the preloaded NativeMethodError message is returned.
        /// </summary>
        public string EditVehicle(string browserInstanceId, bool callOnDispatcher, string param)
        {
            string retValue = string.Empty;

            try
            {
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                        BusinessLogicErrorCode.NativeMethodError);
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.EditVehicle(param);
                }
                else
                {
                    MileageDispatcherWriteDelgate writeDispatcherMethod = new MileageDispatcherWriteDelgate(MileageProxyToQB.EditVehicle);

                    retValue = MileageDispatcher(browserInstanceId, writeDispatcherMethod, param);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MileageBusinessLogic.EditVehicle() - Error updating the vehicle" + ex.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// Sends a raw SDK request string through QBSDKUtility, identifying the caller by pluginId
        /// as app id and pluginName as app name. It returns the SDK response string or an error
        /// string.
        /// </summary>
        public string ExecuteSDKRequest(string browserInstanceId, bool callOnDispatcher, string request)
        {
            string retValue = string.Empty;

            try
            {
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                        BusinessLogicErrorCode.NativeMethodError);
                if (!callOnDispatcher)
                {
                    retValue = QBSDKUtility.ExecuteSDKRequest(pluginId, pluginName, request);
                }
                else
                {
                    // The delegate matches ExecuteSDKRequest's three-string signature;
                    // SDKDispatcher supplies pluginId and pluginName itself, so only the request
                    // is passed along.
                    SDKRequestDelgate method = new SDKRequestDelgate(QBSDKUtility.ExecuteSDKRequest);
                    retValue = SDKDispatcher(browserInstanceId, method, request);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MileageBusinessLogic.EditVehicle() - Error updating the vehicle" + ex.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// Runs an SDK request delegate on the UI thread of the browser control identified by
        /// browserInstanceId and returns its response. If the control lookup returns null, it
        /// returns the mileage user-control error string.
        /// </summary>
        private string SDKDispatcher(string browserInstanceId, SDKRequestDelgate sdkDispatcherMethod, string request)
        {
            string responseStr = string.Empty;
            // The browser control is looked up on every call, not cached, so a closed or unknown
            // instance id falls into the null branch below.
            UserControl userControlObj =
            QBBrowser.Instance.GetBrowserControl(browserInstanceId);

            if (userControlObj != null)
            {
                // Dispatcher.Invoke is synchronous: this thread blocks until the delegate finishes
                // on the control's thread, and the closure writes the result into responseStr
                // before it is returned. An exception thrown inside the delegate propagates back
                // to this caller.
                userControlObj.Dispatcher.Invoke(
                     delegate
                     {
                         responseStr = sdkDispatcherMethod(pluginId, pluginName, request);

                     });
            }
            else
            {
                // Even SDK requests report a missing control with the mileage proxy's error
                // string.
                responseStr = MileageProxyToQB.MileageGetUserControlError();
            }

            return responseStr;
        }

        /// <summary>
        /// One delegate type per proxy signature, each paired with a MileageDispatcher overload:
        /// two dates, an int type code, one string, no arguments, and a string with an update flag.
        /// The last type matches ExecuteSDKRequest and is used only by SDKDispatcher.
        /// </summary>
        protected delegate String MileageDispatcherFetchSnapshotDataDelegate(String beginDate, String endDate);
        protected delegate String MileageDispatcherGetUserAccDelgate(int mType);
        protected delegate String MileageDispatcherWriteDelgate(String param);
        protected delegate String MileageDispatcherDelgate();
        protected delegate String MileageDispatcherAddUpdateDelgate(String param, bool isupdate);
        protected delegate String SDKRequestDelgate(String appId, String appName, String request);

        /// <summary>
        /// Zero-argument overload used by the list and read calls (classes, items, vehicles, rates,
        /// approved trips, editability and QBDT data). It runs the delegate on the control's
        /// dispatcher, or returns the user-control error when no control is found.
        /// </summary>
        protected string MileageDispatcher(string browserInstanceId, MileageDispatcherDelgate mileageDispatcherMethod)
        {
            string retValue = string.Empty;
            UserControl userControlObj =
            QBBrowser.Instance.GetBrowserControl(browserInstanceId);


            if (userControlObj != null)
            {
                userControlObj.Dispatcher.Invoke(
                     delegate
                     {
                         retValue = mileageDispatcherMethod();

                     });
            }
            else
            {
                retValue = MileageProxyToQB.MileageGetUserControlError();
            }


            return retValue;
        }

        /// <summary>
        /// Single-string overload shared by create, edit and delete calls; param is captured by the
        /// closure and passed unchanged to the delegate.
        /// </summary>
        protected string MileageDispatcher(string browserInstanceId, MileageDispatcherWriteDelgate writeDispatcherMethod, string param)
        {
            string retValue = string.Empty;
            UserControl userControlObj =
            QBBrowser.Instance.GetBrowserControl(browserInstanceId);


            if (userControlObj != null)
            {
                userControlObj.Dispatcher.Invoke(
                     delegate
                     {
                         retValue = writeDispatcherMethod(param);

                     });
            }
            else
            {
                retValue = MileageProxyToQB.MileageGetUserControlError();
            }

            return retValue;
        }

        /// <summary>
        /// Int overload; mType is the data-service type code chosen by the caller, for example the
        /// customer type cast to int in MileageGetJobs.
        /// </summary>
        protected string MileageDispatcher(string browserInstanceId, MileageDispatcherGetUserAccDelgate tmDispatcherMethod, int mType)
        {
            string retValue = string.Empty;
            UserControl userControlObj =
            QBBrowser.Instance.GetBrowserControl(browserInstanceId);


            if (userControlObj != null)
            {
                userControlObj.Dispatcher.Invoke(
                     delegate
                     {
                         retValue = tmDispatcherMethod(mType);

                     });
            }
            else
            {
                retValue = MileageProxyToQB.MileageGetUserControlError();
            }


            return retValue;
        }

        /// <summary>
        /// Overload for the add-or-update proxies: param and isupdate are passed through together,
        /// so one proxy method handles both the insert and the update path depending on the flag.
        /// </summary>
        protected string MileageDispatcher(string browserInstanceId, MileageDispatcherAddUpdateDelgate addupdateDispatcherMethod, string param, bool isupdate)
        {
            string retValue = string.Empty;
            UserControl userControlObj =
            QBBrowser.Instance.GetBrowserControl(browserInstanceId);


            if (userControlObj != null)
            {
                userControlObj.Dispatcher.Invoke(
                     delegate
                     {
                         retValue = addupdateDispatcherMethod(param, isupdate);

                     });
            }
            else
            {
                retValue = MileageProxyToQB.MileageGetUserControlError();
            }


            return retValue;
        }


        /// <summary>
        /// Overload for the date-range call; beginDate and endDate are forwarded as strings with no
        /// parsing here, so any format checks rest with the proxy.
        /// </summary>
        protected string MileageDispatcher(string browserInstanceId, MileageDispatcherFetchSnapshotDataDelegate addupdateDispatcherMethod, string beginDate, string endDate)
        {
            string retValue = string.Empty;
            UserControl userControlObj =
            QBBrowser.Instance.GetBrowserControl(browserInstanceId);


            if (userControlObj != null)
            {
                userControlObj.Dispatcher.Invoke(
                     delegate
                     {
                         retValue = addupdateDispatcherMethod(beginDate, endDate);

                     });
            }
            else
            {
                retValue = MileageProxyToQB.MileageGetUserControlError();
            }


            return retValue;
        }

        /// <summary>
        /// Gets job data by asking the proxy for user data of the customer data-service type. The
        /// result is whatever string the proxy returns, or an error string on failure.
        /// </summary>
        public string MileageGetJobs(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;
            // The enum value is cast to int because GetUserDataForMileage and its delegate take an
            // int type code.
            int mType = (int)DataServiceType.mileageDSTypeCustomer;

            try
            {
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                       BusinessLogicErrorCode.NativeMethodError);
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.GetUserDataForMileage(mType);
                }
                else
                {
                    // This is the only caller of the int-typed overload of MileageDispatcher.
                    MileageDispatcherGetUserAccDelgate tmGetUserAccDelgate = new MileageDispatcherGetUserAccDelgate(MileageProxyToQB.GetUserDataForMileage);

                    retValue = MileageDispatcher(browserInstanceId, tmGetUserAccDelgate, mType);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MileageBusinessLogic.MileageGetJobs() - Error while getting jobs data" + ex.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// Reads class data with no arguments; it uses the zero-argument delegate and dispatcher
        /// overload, and returns the preloaded error message on an exception.
        /// </summary>
        public string MileageGetClasses(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;

            try
            {
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                      BusinessLogicErrorCode.NativeMethodError);
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.GetClassesDataForMileage();
                }
                else
                {
                    MileageDispatcherDelgate tmGetUserAccDelgate = new MileageDispatcherDelgate(MileageProxyToQB.GetClassesDataForMileage);

                    retValue = MileageDispatcher(browserInstanceId, tmGetUserAccDelgate);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MileageBusinessLogic.MileageGetClasses() - Error while getting classes data" + ex.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// Same pattern as MileageGetClasses, but calls GetItemsDataForMileage.
        /// </summary>
        public string MileageGetItems(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;

            try
            {
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                      BusinessLogicErrorCode.NativeMethodError);
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.GetItemsDataForMileage();
                }
                else
                {
                    MileageDispatcherDelgate tmGetUserAccDelgate = new MileageDispatcherDelgate(MileageProxyToQB.GetItemsDataForMileage);

                    retValue = MileageDispatcher(browserInstanceId, tmGetUserAccDelgate);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MileageBusinessLogic.MileageGetItems() - Error while getting Items data" + ex.ToString());
            }

            return retValue;
        }
        
        /// <summary>
        /// Calls a separate proxy method, GetItemsListForMileage, from MileageGetItems; both share
        /// the zero-argument dispatch path and the same error message.
        /// </summary>
        public string MileageGetItemsList(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;

            try
            {
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                      BusinessLogicErrorCode.NativeMethodError);
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.GetItemsListForMileage();
                }
                else
                {
                    MileageDispatcherDelgate tmGetUserAccDelgate = new MileageDispatcherDelgate(MileageProxyToQB.GetItemsListForMileage);

                    retValue = MileageDispatcher(browserInstanceId, tmGetUserAccDelgate);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MileageBusinessLogic.MileageGetItemsList() - Error while getting Items data" + ex.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// Reads vehicle data through the zero-argument path; the results of CreateVehicle and
        /// EditVehicle affect what this returns only through the proxy.
        /// </summary>
        public string MileageGetVehicles(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;

            try
            {
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                      BusinessLogicErrorCode.NativeMethodError);
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.GetVehiclesDataForMileage();
                }
                else
                {
                    MileageDispatcherDelgate tmGetUserAccDelgate = new MileageDispatcherDelgate(MileageProxyToQB.GetVehiclesDataForMileage);

                    retValue = MileageDispatcher(browserInstanceId, tmGetUserAccDelgate);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MileageBusinessLogic.MileageGetVehicles() - Error while getting vehicles data" + ex.ToString());
            }

            return retValue;
        }

        
        /// <summary>
        /// Loads every mileage rate through GetMileageRatesData and returns the proxy's string, or
        /// the preloaded NativeMethodError message if an exception is thrown.
        /// </summary>
        public string LoadAllMileageRates(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;

            try
            {
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                      BusinessLogicErrorCode.NativeMethodError);
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.GetMileageRatesData();
                }
                else
                {
                    MileageDispatcherDelgate tmGetTaskJobUserData = new MileageDispatcherDelgate(MileageProxyToQB.GetMileageRatesData);

                    retValue = MileageDispatcher(browserInstanceId, tmGetTaskJobUserData);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("AdvancedTrackMileage.LoadAllMileageRates() - Error while loading mileage rates" + ex.ToString());
            }

            return retValue;
        }
        
        /// <summary>
        /// Adds a rate when isupdate is false and updates one when it is true, as far as the flag
        /// is passed through; both values reach AddOrUpdateMileageRate unchanged on either branch.
        /// </summary>
        public string AddOrUpdateMileageRate(string browserInstanceId, bool callOnDispatcher, string param, bool isupdate)
        {
            string retValue = string.Empty;

            try
            {
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                        BusinessLogicErrorCode.NativeMethodError);
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.AddOrUpdateMileageRate(param, isupdate);
                }
                else
                {
                    MileageDispatcherAddUpdateDelgate addupdateDispatcherMethod = new MileageDispatcherAddUpdateDelgate(MileageProxyToQB.AddOrUpdateMileageRate);

                    retValue = MileageDispatcher(browserInstanceId, addupdateDispatcherMethod, param, isupdate);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("AdvancedTrackMileage.AddOrUpdateMileageRate() - Error while adding or updating mileage rates" + ex.ToString());
            }

            return retValue;
        }
           
        /// <summary>
        /// Calls the proxy's OnIsMileageRateEditable with no arguments and returns its string as
        /// is; this class does not interpret it.
        /// </summary>
        public string OnIsMileageRateEditable(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;

            try
            {
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                      BusinessLogicErrorCode.NativeMethodError);
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.OnIsMileageRateEditable();
                }
                else
                {
                    MileageDispatcherDelgate addupdateDispatcherMethod = new MileageDispatcherDelgate(MileageProxyToQB.OnIsMileageRateEditable);

                    retValue = MileageDispatcher(browserInstanceId, addupdateDispatcherMethod);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("AdvancedTrackMileage.OnIsMileageRateEditable() - Error while editing mileage rates" + ex.ToString());
            }

            return retValue;
        }
        
        /// <summary>
        /// Calls OnMileageRateEditableClosed with no arguments, through the same zero-argument
        /// dispatcher path as OnIsMileageRateEditable.
        /// </summary>
        public string OnMileageRateEditableClosed(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;

            try
            {
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                      BusinessLogicErrorCode.NativeMethodError);
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.OnMileageRateEditableClosed();
                }
                else
                {
                    MileageDispatcherDelgate addupdateDispatcherMethod = new MileageDispatcherDelgate(MileageProxyToQB.OnMileageRateEditableClosed);

                    retValue = MileageDispatcher(browserInstanceId, addupdateDispatcherMethod);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("AdvancedTrackMileage.OnMileageRateEditableClosed() - Error while closing mileage rates editable state" + ex.ToString());
            }

            return retValue;
        }

        
        /// <summary>
        /// Returns the proxy's migration-needed flag. Unlike the string methods, there is no error
        /// payload: an exception, or a missing browser control on the dispatcher path, both yield
        /// false.
        /// </summary>
        public bool IsMileageMigrationNeeded(string browserInstanceId, bool callOnDispatcher)
        {
            // Default false doubles as the failure result, so a caller cannot tell "no migration
            // needed" from "check failed".
            bool retValue = false;

            try
            {
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.IsMileageDataMigrationNeeded();
                }
                else
                {
                    UserControl userControlObj =
                    QBBrowser.Instance.GetBrowserControl(browserInstanceId);


                    // When the control is null nothing runs and the default false is returned
                    // without any trace message.
                    if (userControlObj != null)
                    {
                        // The anonymous delegate assigns retValue directly, so no typed bool
                        // delegate or MileageDispatcher overload is needed.
                        userControlObj.Dispatcher.Invoke(
                            delegate
                            {
                                retValue = MileageProxyToQB.IsMileageDataMigrationNeeded();

                            });
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MileageBusinessLogic.IsMileageMigrationNeeded() - Error while checking if migration is needed" + ex.ToString());
            }

            return retValue;
        }
        
        /// <summary>
        /// Adds or updates an approved trip, passing param and isupdate unchanged to the
        /// add-or-update dispatcher overload, just as AddOrUpdateMileageRate does.
        /// </summary>
        public string AddOrUpdateApprovedTrip(string browserInstanceId, bool callOnDispatcher, string param, bool isupdate)
        {
            string retValue = string.Empty;

            try
            {
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                       BusinessLogicErrorCode.NativeMethodError);
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.AddOrUpdateApprovedTrip(param, isupdate);
                }
                else
                {
                    MileageDispatcherAddUpdateDelgate addupdateDispatcherMethod = new MileageDispatcherAddUpdateDelgate(MileageProxyToQB.AddOrUpdateApprovedTrip);

                    retValue = MileageDispatcher(browserInstanceId, addupdateDispatcherMethod, param, isupdate);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("AdvancedTrackMileage.AddOrUpdateApprovedTrip() - Error while adding or updating  approved trips" + ex.ToString());
            }

            return retValue;
        }
        /// <summary>
        /// Deletes a mileage rate described by param through the single-string path; the proxy's
        /// result string, or the preloaded error message on an exception, is returned.
        /// </summary>
        public string DeleteMileageRate(string browserInstanceId, bool callOnDispatcher, string param)
        {
            string retValue = string.Empty;

            try
            {
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                        BusinessLogicErrorCode.NativeMethodError);
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.DeleteMileageRate(param);
                }
                else
                {
                    MileageDispatcherWriteDelgate deleteDispatcherMethod = new MileageDispatcherWriteDelgate(MileageProxyToQB.DeleteMileageRate);
                    retValue = MileageDispatcher(browserInstanceId, deleteDispatcherMethod, param);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("AdvancedTrackMileage.DeleteMileageRate() - Error while deleting mileage rates" + ex.ToString());
            }

            return retValue;
        }


        /// <summary>
        /// Reads all approved trips with the zero-argument proxy GetApprovedTripsData and returns
        /// its string as is.
        /// </summary>
        public string GetAllApprovedTrips(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;

            try
            {
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                       BusinessLogicErrorCode.NativeMethodError);
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.GetApprovedTripsData();
                }
                else
                {
                    MileageDispatcherDelgate tmGetTaskJobUserData = new MileageDispatcherDelgate(MileageProxyToQB.GetApprovedTripsData);

                    retValue = MileageDispatcher(browserInstanceId, tmGetTaskJobUserData);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("AdvancedTrackMileage.GetAllApprovedTrips() - Error while loading approved trips" + ex.ToString());
            }

            return retValue;
        }

        
        /// <summary>
        /// Deletes an approved trip through the single-string path, the same shape as
        /// DeleteMileageRate but calling DeleteApprovedTrip.
        /// </summary>
        public string DeleteApprovedTrip(string browserInstanceId, bool callOnDispatcher, string param)
        {
            string retValue = string.Empty;

            try
            {
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                        BusinessLogicErrorCode.NativeMethodError);
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.DeleteApprovedTrip(param);
                }
                else
                {
                    MileageDispatcherWriteDelgate deleteDispatcherMethod = new MileageDispatcherWriteDelgate(MileageProxyToQB.DeleteApprovedTrip);

                    retValue = MileageDispatcher(browserInstanceId, deleteDispatcherMethod, param);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("AdvancedTrackMileage.DeleteApprovedTrip() - Error while deleting mileage rates" + ex.ToString());
            }

            return retValue;
        }
        
        /// <summary>
        /// Writes isActive through SetTMFeatureFlagToDB and returns the proxy's bool. A false
        /// result may mean the proxy returned false, the call threw, or no browser control was
        /// found on the dispatcher path.
        /// </summary>
        public bool SetMileageFeatureFlagToDB(string browserInstanceId, bool callOnDispatcher, bool isActive)
        {
            bool retValue = false;

            try
            {
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.SetTMFeatureFlagToDB(isActive);
                }
                else
                {
                    UserControl userControlObj =
                    QBBrowser.Instance.GetBrowserControl(browserInstanceId);


                    // A missing browser control skips the write entirely, and the method returns
                    // false.
                    if (userControlObj != null)
                    {
                        userControlObj.Dispatcher.Invoke(
                            delegate
                            {
                                retValue = MileageProxyToQB.SetTMFeatureFlagToDB(isActive);

                            });
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MileageBusinessLogic.SetTMFeatureFlagToDB() - Error in setting mileage feature flag" + ex.ToString());
            }

            return retValue;
        }

        
        /// <summary>
        /// Returns the proxy's IsTrackMileageUsed flag; exceptions and a missing control on the
        /// dispatcher path both leave the default false.
        /// </summary>
        public bool IsMileageFeatureUsed(string browserInstanceId, bool callOnDispatcher)
        {
            bool retValue = false;

            try
            {
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.IsTrackMileageUsed();
                }
                else
                {
                    UserControl userControlObj =
                    QBBrowser.Instance.GetBrowserControl(browserInstanceId);


                    if (userControlObj != null)
                    {
                        userControlObj.Dispatcher.Invoke(
                            delegate
                            {
                                retValue = MileageProxyToQB.IsTrackMileageUsed();

                            });
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("MileageBusinessLogic.IsMileageFeatureUsed() - Error in checking if mileage feature is used" + ex.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// Fetches snapshot data for a date range given as strings. Both dates must pass IsNotEmpty
        /// before any proxy call is made.
        /// </summary>
        public string FetchSnapshotData(string browserInstanceId, bool callOnDispatcher, string beginDate, string endDate)
        {
            string retValue = string.Empty;
            try
            {
                // If either date fails validation, neither branch below runs and this preloaded
                // error message is what the method returns.
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                       BusinessLogicErrorCode.NativeMethodError);
                //validations are only done for fetch stats call
                if (IsNotEmpty(beginDate, "beginDate") && IsNotEmpty(endDate, "endDate"))
                {
                    if (!callOnDispatcher)
                    {
                        retValue = MileageProxyToQB.FetchSnapshotData(beginDate, endDate);
                    }
                    else
                    {
                        // The two-date delegate selects the MileageDispatcher overload that
                        // forwards beginDate and endDate in that order.
                        MileageDispatcherFetchSnapshotDataDelegate addupdateDispatcherMethod = new MileageDispatcherFetchSnapshotDataDelegate(MileageProxyToQB.FetchSnapshotData);

                        retValue = MileageDispatcher(browserInstanceId, addupdateDispatcherMethod, beginDate, endDate);
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("AdvancedTrackMileage.FetchSnapshotData() - Error while FetchSnapshotData" + ex.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// Returns false and logs the field name in reason when s is empty or whitespace only,
        /// because Trim runs before the emptiness test. For example, "  " trims to "", which logs
        /// "In FetchSnapshotData beginDate is empty" when reason is "beginDate".
        /// </summary>
        private bool IsNotEmpty(string s, string reason)
        {
            // Calling Trim on a null s throws NullReferenceException; in FetchSnapshotData that is
            // caught by its handler, which returns the preloaded error message.
            if (string.IsNullOrEmpty(s.Trim()))
            {
                TraceMessage.Error(string.Format("In FetchSnapshotData {0} is empty", reason));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the proxy's GetFiscalBegin value as an int. The value 1 is returned whenever the
        /// value cannot be read: on an exception, or on the dispatcher path when no browser control
        /// is found.
        /// </summary>
        public int GetFiscalBegin(string browserInstanceId, bool callOnDispatcher)
        {
            // The default of 1 stays in place when the dispatcher branch finds no control, since
            // the delegate never runs.
            int retValue = 1;

            try
            {
                if (!callOnDispatcher)
                {
                    retValue = MileageProxyToQB.GetFiscalBegin();
                }
                else
                {
                    UserControl userControlObj =
                    QBBrowser.Instance.GetBrowserControl(browserInstanceId);


                    if (userControlObj != null)
                    {
                        userControlObj.Dispatcher.Invoke(
                            delegate
                            {
                                retValue = MileageProxyToQB.GetFiscalBegin();

                            });
                    }
                }
            }
            catch (Exception ex)
            {
                // Reset to 1 because an exception thrown after a partial assignment must not leak
                // a different value; the caller always gets 1 on failure.
                retValue = 1;
                TraceMessage.Error("AdvancedTrackMileage.GetFiscalBegin() - Error while calling native function" + ex.ToString());
            }


            return retValue;
        }

        /// <summary>
        /// Returns a fixed version string and touches neither the proxy nor the dispatcher.
        /// </summary>
        public string MileagePluginVersion()
        {
            return "1.0";
        }

        
        /// <summary>
        /// Reads QBDT data through the zero-argument path and returns the proxy's string, or the
        /// preloaded NativeMethodError message if an exception is thrown.
        /// </summary>
        public string GetMileageQBDTData(string browserInstanceId, bool callOnDispatcher)
        {
            string retValue = string.Empty;

            try
            {
                retValue = BusinessLogicError.getBusinessLogicErrorMsg("Error while calling Mileage native method",
                                                                       BusinessLogicErrorCode.NativeMethodError);
                if (!callOnDispatcher)
                {                  
                    retValue = MileageProxyToQB.GetMileageQBDTData();
                }
                else
                {
                    MileageDispatcherDelgate QBDTData = new MileageDispatcherDelgate(MileageProxyToQB.GetMileageQBDTData);

                    retValue = MileageDispatcher(browserInstanceId, QBDTData);
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("AdvancedTrackMileage.GetMileageQBDTData() - Error while GetMileageQBDTData" + ex.ToString());
            }

            return retValue;
        }
    }
}
