/*
 * Exposes data and actions to a script-hosted Shipping Manager page, registered through the
 * AppShellJSObject attribute. Realm-related getters first require a non-empty id from GetRealmId,
 * then ask native code or FEATURESBRIDGE for the value. Context getters re-parse
 * ShippingManagerPluginDefaults.ContextString on every call and read only the first entry of its
 * selectIDs array. Bridge calls that need the browser's thread are run synchronously through that
 * control's Dispatcher. Apart from the version getter, every method catches any exception, traces
 * it, and returns its default of false or an empty string; the class keeps no state of its own.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuickBooks.AppShell.Plugins.Common;
using QuickBooks.AppShell.Plugins.ShippingManager;
using System;
using System.Runtime.InteropServices;

namespace QuickBooks.AppShell.Plugins.ShippingManagerSetupPlugin
{
    [AppShellJSObject("ShippingManager", PluginId = "ShippingManagerSetupPlugin")]
    class ShippingManagerBusinessLogic : CommonBusinessLogic
    {
        /// <summary>
        /// Returns false when the realm id is null or empty, so the admin check runs only once a
        /// realm is known. realmID is passed by ref, but the local is not read after the call, so
        /// any change the helper makes is discarded.
        /// </summary>
        public bool IsUserMMAAndPrimaryAdminOfRealm()
        {
            bool retValue = false;

            try
            {
                string realmID = GetRealmId();

                if (!string.IsNullOrEmpty(realmID))
                {
                    retValue = CommonPluginHelper.IsUserMasterAdminOfRealm(ref realmID);
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("SHIPPING_MANAGER::IsUserMMAAndSuperAdminOfRealm() - Error while checking OII user is Master Admin of realm" + ex.ToString());
            }

            return retValue;
        }

        public string GetAuthId()
        {
            string authToken = "";
            try
            {
                // Any exception from the native call is logged and the empty initial value is
                // returned, so callers cannot tell a failure from an empty id.
                authToken = NativeMethods.GetCompanyFileAuthId();
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("SHIPPING_MANAGER::GetAuthId() - Error while getting Auth Id" + ex.ToString());
            }

            return authToken;
        }

        public string GetCompanyInfo()
        {
            string strCompanyInfo = "";
            string companyJson = "";
            try
            {
                string realmID = GetRealmId();

                if (!string.IsNullOrEmpty(realmID))
                {
                    // The native side returns a pointer to ANSI text. PtrToStringAnsi yields null
                    // for a zero pointer, which the null check below turns into an empty result.
                    IntPtr ptrCompanyInfo = NativeMethods.GetCompanyInfo();
                    strCompanyInfo = Marshal.PtrToStringAnsi(ptrCompanyInfo);

                    if (strCompanyInfo != null)
                    {
                        // Only the CompanyInfo sub-object is returned, re-serialized as JSON text.
                        // If the key is absent, the result stays empty. Malformed JSON makes Parse
                        // throw; the catch logs it and companyJson is still empty.
                        JObject jObject = JObject.Parse(strCompanyInfo);

                        JToken jCompanyInfo = jObject["CompanyInfo"];
                        if (jCompanyInfo != null)
                        {
                            companyJson = jCompanyInfo.ToString();
                        }
                    }
                }

                return companyJson;
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("SHIPPING_MANAGER::GetCompanyInfo() - Error while getting company Address" + ex.ToString());
            }

            return companyJson;
        }

        public string GetEmailOfPrimaryAdminOfRealm()
        {
            string emailOfAdmin = "";

            try
            {
                string realmID = GetRealmId();

                // The realm id only gates the call: the bridge method takes no argument and reads
                // the realm on its own side.
                if (!string.IsNullOrEmpty(realmID))
                {
                    emailOfAdmin = FEATURESBRIDGE.GetMMAUserIdOfRealm();
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("SHIPPING_MANAGER::GetEmailOfPrimaryAdminOfRealm() - Error while getting email of Admin" + ex.ToString());
            }

            return emailOfAdmin;
        }

        public string GetMMAFirstNameAndLastName()
        {
            string firstAndLastName = "";

            try
            {
                string realmID = GetRealmId();

                if (!string.IsNullOrEmpty(realmID))
                {
                    firstAndLastName = FEATURESBRIDGE.GetSybaseAdminName();
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("SHIPPING_MANAGER::GetMMAFirstNameAndLastName() - Error while getting MMA First Name and Last Name" + ex.ToString());
            }

            return firstAndLastName;
        }

        public string GetLaunchAccessPoint()
        {
            string accessPoint = "";

            try
            {
                dynamic resultObj = null;
                // This is the only context getter that checks for a null context string first. The
                // others pass it straight to DeserializeObject, which throws on null; their catch
                // blocks then return the default.
                if (ShippingManagerPluginDefaults.ContextString != null)
                {
                    resultObj = JsonConvert.DeserializeObject(ShippingManagerPluginDefaults.ContextString);
                }

                // With dynamic access, a missing accessPoint property yields null rather than
                // throwing, so this check keeps the empty default.
                if (resultObj != null && resultObj.accessPoint != null)
                {
                    accessPoint = resultObj.accessPoint;
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("SHIPPING_MANAGER::GetLaunchAccessPoint() - Error while getting Launch Access Point" + ex.ToString());
            }

            return accessPoint;
        }

        public string GetTransaction()
        {
            string retValue = "";

            try
            {
                string txnID = "";
                string txnType = "";
                string recNum = "";

                dynamic resultObj = null;
                resultObj = JsonConvert.DeserializeObject(ShippingManagerPluginDefaults.ContextString);

                // An empty selectIDs array makes the [0] index throw. The catch then logs it, and
                // "" is returned instead of the JSON object. When selectIDs is absent, the JSON is
                // still built with all three fields empty.
                if (resultObj != null && resultObj.selectIDs != null)
                {
                    txnID = resultObj.selectIDs[0].TxnId;
                    txnType = resultObj.selectIDs[0].TxnType;
                    recNum = resultObj.selectIDs[0].RecNum;
                }

                // Produces indented JSON whose keys follow the anonymous type's order. For
                // example, TxnId "12", TxnType "Invoice" and RecNum "5" serialize as {"TxnId":
                // "12", "TxnType": "Invoice", "RecNum": "5"}, spread over several lines.
                retValue = JsonConvert.SerializeObject(new
                {
                    TxnId = txnID,
                    TxnType = txnType,
                    RecNum = recNum
                }, Newtonsoft.Json.Formatting.Indented);

                return retValue;
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("SHIPPING_MANAGER::GetTransaction() - Error while getting Transaction" + ex.ToString());
            }

            return retValue;
        }

        public string GetCustomerName()
        {
            string retValue = "";

            try
            {
                dynamic resultObj = null;
                resultObj = JsonConvert.DeserializeObject(ShippingManagerPluginDefaults.ContextString);

                if (resultObj != null && resultObj.selectIDs != null)
                {
                    // A missing CustomerName property gives null through dynamic access, so this
                    // method can return null rather than "". GetCustomerEmail and
                    // GetSOFWContainerDetails behave the same way.
                    retValue = resultObj.selectIDs[0].CustomerName;
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("SHIPPING_MANAGER::GetCustomerName() - Error while getting Customer Name" + ex.ToString());
            }

            return retValue;
        }

        public string GetCustomerEmail()
        {
            string retValue = "";

            try
            {
                dynamic resultObj = null;
                resultObj = JsonConvert.DeserializeObject(ShippingManagerPluginDefaults.ContextString);

                if (resultObj != null && resultObj.selectIDs != null)
                {
                    retValue = resultObj.selectIDs[0].CustomerEmail;
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("SHIPPING_MANAGER::GetCustomerEmail() - Error while getting Customer Email" + ex.ToString());
            }

            return retValue;
        }

        public string GetShipToAddress()
        {
            string retValue = "";

            try
            {
                string shipToAddress1 = "";
                string shipToAddress2 = "";
                string shipToCity = "";
                string shipToState = "";
                string shipToZip = "";
                string shipToCountry = "";
                string shipToPhone = "";
                string shipToCompanyName = "";

                dynamic resultObj = null;
                resultObj = JsonConvert.DeserializeObject(ShippingManagerPluginDefaults.ContextString);

                // Every field is copied from the first selected entry only; later entries in
                // selectIDs are ignored.
                if (resultObj != null && resultObj.selectIDs != null)
                {
                    shipToAddress1 = resultObj.selectIDs[0].ShipToAddress1;
                    shipToAddress2 = resultObj.selectIDs[0].ShipToAddress2;
                    shipToCity = resultObj.selectIDs[0].ShipToCity;
                    shipToState = resultObj.selectIDs[0].ShipToState;
                    shipToZip = resultObj.selectIDs[0].ShipToZip;
                    shipToCountry = resultObj.selectIDs[0].ShipToCountry;
                    shipToPhone = resultObj.selectIDs[0].ShipToPhone;
                    shipToCompanyName = resultObj.selectIDs[0].ShipToCompanyName;
                }

                // The output keys are camel-cased and put country before zip, unlike the field
                // order above. A consumer must look fields up by name, not by position. Fields
                // missing from the context serialize as null.
                retValue = JsonConvert.SerializeObject(new
                {
                    shipToAddress1 = shipToAddress1,
                    shipToAddress2 = shipToAddress2,
                    shipToCity = shipToCity,
                    shipToState = shipToState,
                    shipToCountry = shipToCountry,
                    shipToZip = shipToZip,
                    shipToPhone = shipToPhone,
                    shipToCompanyName = shipToCompanyName
                }, Newtonsoft.Json.Formatting.Indented);

                return retValue;
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("SHIPPING_MANAGER::GetShipToAddress() - Error while getting Ship To Address" + ex.ToString());
            }

            return retValue;
        }

        public void WriteToDBForSOFW(string args, string browserInstanceId)
        {
            try
            {
                // The write runs only when a browser control exists for this instance id;
                // otherwise the call silently does nothing. Dispatcher.Invoke blocks until the
                // bridge call has finished on the control's thread.
                var browserControl = QuickBooks.Browser.QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                if (browserControl != null)
                {
                    // Exceptions thrown inside the delegate are rethrown from Invoke on this
                    // thread, so the catch below still logs them.
                    browserControl.Dispatcher.Invoke(delegate
                    {
                        FEATURESBRIDGE.WriteToDBSOFW(args);
                    });
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("SHIPPING_MANAGER::WriteToDBForSOFW() - Error while writing to DB" + ex.ToString());
            }
        }

        public string ShippingManagerPluginVersion()
        {
            // Returns a constant directly; it is the only member without exception handling.
            return ShippingManagerPluginDefaults.SHIPPING_MANAGER_PLUGIN_VERSION;
        }

        public bool isOutlookAvailableAndConfigured(string browserInstanceId)
        {
            bool retValue = false;

            try
            {
                var browserControl = QuickBooks.Browser.QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                if (browserControl != null)
                {
                    // retValue is captured by the delegate and assigned on the dispatcher thread.
                    // Because Invoke is synchronous, the value is in place before it is returned.
                    // With no browser control, false is returned.
                    browserControl.Dispatcher.Invoke(delegate
                    {
                        retValue = FEATURESBRIDGE.isOutlookAvailableAndConfigured();
                    });
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("SHIPPING_MANAGER::isOutlookAvailableAndConfigured() - Error while checking isOutlookAvailableAndConfigured" + ex.ToString());
            }

            return retValue;
        }

        public string GetSOFWContainerDetails() 
        {
            string retValue = "";

            try
            {
                dynamic resultObj = null;
                resultObj = JsonConvert.DeserializeObject(ShippingManagerPluginDefaults.ContextString);

                if (resultObj != null && resultObj.selectIDs != null)
                {
                    // Returns the SOFWContainerinfo value of the first selected entry as-is. Note
                    // the lowercase "info", which must match the context JSON exactly.
                    retValue = resultObj.selectIDs[0].SOFWContainerinfo;
                }
            }
            catch (Exception ex)
            {
                // The trace text names GetContainerDetails, so log searches must use that name
                // rather than the method's own.
                ManagedCommon.Utils.Tracing.TraceMessage.Error("SHIPPING_MANAGER::GetContainerDetails() - Error while getting Container details" + ex.ToString());
            }

            return retValue;
        }
    }
}
