using System;
using System.Linq;
using System.Text;
using ManagedCommon.Utils.Tracing;
using QBBizObjects.Utils;
using ManagedCommon.Utils;
using QBBizObjects.BizInterOps;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Principal;
using QuickBooks.Browser;

namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "ActiveXPrefsBizObjectV2")]
    public class ActiveXPrefsBizObjectV2
    {
        private ProxyToQb proxyToQb = new ProxyToQb();
        private static readonly object _lockObject = new object();

        protected delegate string ActiveXPrefsBizObjectV2Delegate(string data);

        protected string ActiveXPrefsBizObjectV2Dispatcher(string browserInstanceId, ActiveXPrefsBizObjectV2Delegate dispatcherMethod, string data)
        {
            String retValue = String.Empty;
            TraceMessage.Info("ActiveXPrefsBizObjectV2Dispatcher: Start ActiveXPrefsBizObjectV2Dispatcher");
            var uc = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
            if (uc != null)
            {
                uc.Dispatcher.Invoke(
                  new Action(() =>
                  {
                      retValue = dispatcherMethod.Invoke(data);
                  }
                ));
            }
            else
            {
                TraceMessage.Error("Usercontrol NOT found with specified browserid");
            }
            return retValue;
        }

        /// <summary>
        /// Expose as Property in Javascript
        /// </summary>
        public bool InventoryEnabled
        {
            get
            {
            bool retVal = false;
            try
            {
                retVal = proxyToQb.GetIsInventoryEnabled();
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::inventoryEnabled some problem occured :" + e.Message);
            }
            return retVal;
            }
        }
        /// <summary>
        /// Expose as Property in Javascript
        /// </summary>
        public bool MultiplePriceLevelsEnabled
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Expose as Property in Javascript
        /// </summary>
        public bool TimeTrackingEnabled
        {
            get 
            {
            bool retVal = false;
            try
            {
                retVal = proxyToQb.IsTimeTrackingEnabled();
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::timeTrackingEnabled some problem occured :" + e.Message);
            }
            return retVal;
                
            }
        }
        /// <summary>
        /// Expose as Property in Javascript
        /// </summary>
        public bool AccountNumbersEnabled
        {
            get 
            {
            bool retVal = false;
            try
            {
                retVal = proxyToQb.isAccountNumbersEnabled();
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::accountNumbersEnabled some problem occured :" + e.Message);
            }
            return retVal;
                
            }
        }
        /// <summary>
        /// Expose as Property in Javascript
        /// </summary>
        public bool InProductMessagingEnabled
        {
            get 
            {
            bool retVal = false;
            try
            {
                retVal = proxyToQb.isInProductMessagingEnabled();
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::inProductMessagingEnabled some problem occured :" + e.Message);
            }
            return retVal;
                
            }
        }
        /// <summary>
        /// Expose as Property in Javascript
        /// </summary>
        public bool SalesTaxEnabled
        {
            get 
            {
            bool retVal = false;
            try
            {
                retVal = proxyToQb.isSalesTaxEnabled();
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::salesTaxEnabled some problem occured :" + e.Message);
            }
            return retVal;
                
            }
        }
        /// <summary>
        /// Expose as Property in Javascript
        /// </summary>
        public bool Ten99Enabled
        {
            get 
            {
            bool retVal = false;
            try
            {
                retVal = proxyToQb.isTen99Enabled();
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::ten99Enabled some problem occured :" + e.Message);
            }
            return retVal;
                
            }
        }
        /// <summary>
        /// Expose as Property in Javascript
        /// </summary>
        public bool PurchaseOrdersEnabled
        {
            get 
            {
            bool retVal = false;
            try
            {
                retVal = proxyToQb.IsPurchaseOrderEnabled();
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::purchaseOrdersEnabled some problem occured :" + e.Message);
            }
            return retVal;
            }
        }
        /// <summary>
        /// Expose as Property in Javascript
        /// </summary>
        public bool EstimatesEnabled
        {
            get 
            {
            return false;
            }
        }
        /// <summary>
        /// Expose as Property in Javascript
        /// </summary>
        public long PayrollState
        {
            get 
            {
            long retVal = 0;
            try
            {
                retVal = proxyToQb.getPayrollState();
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::payrollState some problem occured :" + e.Message);
            }
            return retVal;
            }
        }
        /// <summary>
        /// Expose as Property in Javascript
        /// </summary>
        public bool ProductIsPRO
        {
            get 
            {
            bool retVal = false;
            try
            {
                retVal = proxyToQb.isProductIsPRO();
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::productIsPRO some problem occured :" + e.Message);
            }
            return retVal;
            }
        }
        /// <summary>
        /// Expose as Property in Javascript
        /// </summary>
        public string IPPSignUpUrl
        {
            get 
            {
                string retVal = string.Empty;
                try
                {
                    retVal = proxyToQb.GetSBSSettingsUrl("QBBS.IPPSignupURL");
                }
                catch (Exception e)
                {
                    TraceMessage.Error("PrefsBizObject::iPPSignUpUrl some problem occured :" + e.Message);
                }
                return retVal;
            }
        }
        /// <summary>
        /// Expose as Property in Javascript
        /// </summary>
        public string MASSignUpUrl
        {
            get 
            {
                string retVal = string.Empty;
                try
                {
                    retVal = proxyToQb.GetSBSSettingsUrl("MAS.SignupURL");
                }
                catch (Exception e)
                {
                    TraceMessage.Error("PrefsBizObject::mASSignUpUrl some problem occured :" + e.Message);
                }
                return retVal;
            }
        }
        /// <summary>
        /// Expose as property in Javascript
        /// 
        /// Invokes a native method from the BizObjects managed
        /// DLL which is in turn making a SDK call into CEunM to 
        /// check if the network setting in QB is enabled.
        /// </summary>
        public bool NetworkEnabled
        {
            get 
            {
            bool retVal = false;
            try
            {
                retVal = proxyToQb.isCompanyNetworkEnabled();
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::networkEnabled some problem occured :" + e.Message);
            }
            return retVal;
                
            }
        }
        /// <summary>
        /// Expose as Property in Javascript
        /// </summary>
        public bool SalesOrdersEnabled
        {
            get 
            {
            bool retVal = false;
            try
            {
                retVal = proxyToQb.IsSalesOrderEnabled();
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::salesOrdersEnabled some problem occured :" + e.Message);
            }
            return retVal;
                
            }
        }
        /// <summary>
        /// Expose as Property in Javascript
        /// </summary>
        public long DeluxePayrollState
        {
            get 
            {
            return 0;
            }
        }
     
        /// <summary>
        /// Expose as Method in Javascript
        /// </summary>
        public bool IsComponentMaximized(string browserInstanceId, string pageID, string componentID)
        {
            lock (_lockObject)
            {
                //Bug Fix- To return false if boolean value has not return from Qb.
                //So we will return false as per the CEF Browser IsMaximized Functionality
                bool retVal = false;
                try
                {
                    var uc = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                    if (uc != null)
                    {
                        uc.Dispatcher.Invoke(
                          new Action(() =>
                          {
                              retVal = proxyToQb.isComponentMaximized(pageID, componentID, true);
                          }
                        ));
                    }
                }
                catch (Exception e)
                {
                    TraceMessage.Error("PrefsBizObject::isComponentMaximized some problem occured :" + e.Message);
                }
                return retVal;
            }
        }
        /// <summary>
        /// Expose as Method in Javascript
        /// </summary>
        public bool ComponentIsMaximized(string browserInstanceId, string pageID, string componentID, bool value)
        {
            lock (_lockObject)
            {
                //Bug Fix- To return false as a default value
                //So we will return false as per the CEF Browser IsMaximized Functionality
                bool retVal = false;
                try
                {
                    var uc = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                    if (uc != null)
                    {
                        uc.Dispatcher.Invoke(
                          new Action(() =>
                          {
                              retVal = proxyToQb.ComponentIsMaximized(pageID, componentID, value);
                          }
                        ));
                    }
                }
                catch (Exception e)
                {
                    TraceMessage.Error("PrefsBizObject::componentIsMaximized some problem occured :" + e.Message);
                }
                return retVal;
            }
        }
        /// <summary>
        /// Expose as Method in Javascript
        /// </summary>
        public string GetUserPreference(string browserInstanceId, string prefKey)
        {
            lock (_lockObject)
            {
                string prefValue = string.Empty;
                try
                {
                    var uc = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                    if (uc != null)
                    {
                        uc.Dispatcher.Invoke(
                          new Action(() =>
                          {
                              QBBizObjects.Utils.ProxyToQB QbUtils = new QBBizObjects.Utils.ProxyToQB();
                              System.Text.StringBuilder prefValueSB = new System.Text.StringBuilder();
                              QbUtils.GetUserPreferences(prefKey, prefValueSB);
                              prefValue = (prefValueSB == null) ? null : prefValueSB.ToString();

                          }
                        ));
                    }


                }
                catch (Exception e)
                {
                    TraceMessage.Error(String.Format("PrefsBizObject:getUserPreferenceThreadSafe Exception occurred, preference={0}, trace={1}", prefKey, e.ToString()));
                }
                return prefValue;
            }

        }
        /// <summary>
        /// Expose as Method in Javascript
        /// </summary>
        public void SetUserPreference(string browserInstanceId, string prefKey, string prefVal)
        {
            lock (_lockObject)
            {
                try
                {
                    var uc = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                    if (uc != null)
                    {
                        uc.Dispatcher.Invoke(
                          new Action(() =>
                          {
                              QBBizObjects.Utils.ProxyToQB QbUtils = new QBBizObjects.Utils.ProxyToQB();
                              QbUtils.SetUserPreferences(prefKey, prefVal);

                          }
                        ));
                    }

                }
                catch (Exception e)
                {
                    TraceMessage.Error(String.Format("PrefsBizObject:setUserPreferenceThreadSafe Exception occurred, preference={0}, trace={1}", prefKey, e.ToString()));
                }

            }
        }
        /// <summary>
        /// Expose as Method in Javascript
        /// </summary>
        public bool QBOL(string browserInstanceId, string expression)
        {
            lock (_lockObject)
            {
                bool retVal = false;
                try
                {
                    var uc = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                    if (uc != null)
                    {
                        uc.Dispatcher.Invoke(
                          new Action(() =>
                          {
                              retVal = proxyToQb.EvaluateAceExpression(expression);
                          }
                        ));
                    }
                }
                catch (Exception e)
                {
                    TraceMessage.Error("PrefsBizObject::qBOLThreadSafe some problem occured :" + e.Message);
                }
                return retVal;
            }
        }
        /// <summary>
        /// Expose as Method in Javascript
        /// </summary>
        public bool LinkRequiresInternetConnection(string httpOrQbks2Url)
        {
            //As in webconnector method there is no need to check internet connection for Links
            return true;
        }
        /// <summary>
        /// Expose as Method in Javascript
        /// </summary>
        /// <returns>empty string</returns>
        /// <remarks>This function does nothing.</remarks>
        public string ExecuteQbxCommand(string qbxCommand)
        {
            return String.Empty;
        }
        /// <summary>
        /// Expose as Method in Javascript
        /// </summary>
        /// <remarks>This function does nothing.</remarks>
        public void SetVideoViewed(string videoName, Int64 qbVersion)
        {
        }
        /// <summary>
        /// Expose as Method in Javascript
        /// </summary>
        /// <returns>Returns 0</returns>
        /// <remarks>This function does nothing.</remarks>
        public Int64 GetVideoViewed(string videoName)
        {
            return 0;
        }
      
        /// <summary>
        /// Expose as method in Javascript
        /// 
        /// Will invoke a native method on BizObjects layer to check if company file is opened
        /// </summary>
        public bool IsCompanyFileOpen(string browserInstanceId)
        {
            lock (_lockObject)
            {
                bool isFileOpened = false;
                try
                {
                    var uc = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                    if (uc != null)
                    {
                        uc.Dispatcher.Invoke(
                          new Action(() =>
                          {
                              isFileOpened = proxyToQb.isCompanyFileOpen();
                          }
                        ));
                    }
                }
                catch (Exception e)
                {
                    TraceMessage.Error("PrefsBizObject::isCompanyFileOpenThreadSafe some problem occured :" + e.Message);
                }
                return isFileOpened;
            }
        }

        /// <summary>
        /// Expose as Method in Javascript
        /// </summary>
        public bool IsComponentMaximized2(string browserInstanceId, string pageID, string componentID, bool defValue)
        {
            lock (_lockObject)
            {
                //Bug Fix- To return false if boolean value has not return from Qb.
                //So we will return false as per the CEF Browser IsMaximized Functionality
                bool retVal = false;
                try
                {
                    var uc = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                    if (uc != null)
                    {
                        uc.Dispatcher.Invoke(
                          new Action(() =>
                          {
                              retVal = proxyToQb.isComponentMaximized(pageID, componentID, defValue);
                          }
                        ));
                    }
                }
                catch (Exception e)
                {
                    TraceMessage.Error("PrefsBizObject::isComponentMaximized2 some problem occured :" + e.Message);
                }
                return retVal;
            }
        }
        /// <summary>
        /// Method to Get "Include messages in QuickBooks" Preference
        /// </summary>
        public bool IsDisabledOTMMsPref(string browserInstanceId)
        {
            lock (_lockObject)
            {
                //Bug Fix- To return false as a default value 
                //So we will return false as per the CEF Browser IsMaximized Functionality
                bool retVal = false;
                try
                {
                    var uc = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                    if (uc != null)
                    {
                        uc.Dispatcher.Invoke(
                          new Action(() =>
                          {
                              retVal = proxyToQb.isDisabledOTMMsPref();
                          }
                        ));
                    }
                }
                catch (Exception e)
                {
                    TraceMessage.Error("PrefsBizObject::isDisabledOTMMsPref some problem occured :" + e.Message);
                }
                return retVal;
            }
        }
        /// <summary>
        /// Method to Set "Include messages in QuickBooks" Preference
        /// </summary>
        public void SetDisabledOTMMsPref(string browserInstanceId, bool value)
        {
            lock (_lockObject)
            {
                try
                {
                    var uc = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                    if (uc != null)
                    {
                        uc.Dispatcher.Invoke(
                          new Action(() =>
                          {
                              proxyToQb.SetDisabledOTMMsPref(value);
                          }
                        ));
                    }
                }
                catch (Exception e)
                {
                    TraceMessage.Error("PrefsBizObject::setDisabledOTMMsPref some problem occured :" + e.Message);
                }
            }
        }

        /// <summary>
        /// Not in use anymore
        /// </summary>
        public string GetDefaultBankAc()
        {
            return String.Empty;
        }
        /// <summary>
        /// Not in use anymore
        /// </summary>
        public string GetDefaultRoutingNum()
        {
            return String.Empty;
        }
        /// <summary>
        /// Not in use anymore
        /// </summary>
        public string GetListOfBankAccnts()
        {
            return String.Empty;
        }
        /// <summary>
        /// API for Browser to make a request to QB for 
        /// its enviornment setting
        /// </summary>
        /// <param name="aceKey"></param>
        /// <returns></returns>
        public string GetACEValue(string browserInstanceId, string aceKey)
        {
            lock (_lockObject)
            {
                string retValue = string.Empty;
                try
                {
                    retValue = ActiveXPrefsBizObjectV2Dispatcher(browserInstanceId, proxyToQb.GetACEVariableValue, aceKey);
                }
                catch (Exception e)
                {
                    TraceMessage.Error(String.Format("PrefsBizObject:GetACEValueThreadSafe Exception occurred, trace={0}", e.ToString()));
                    retValue = String.Empty;
                }
                return retValue;
            }
        }
        /// <summary>
        /// API for Browser to get Facts file value from QB corresponding to particular key
        /// </summary>
        /// <param name="factKey"></param>
        /// <returns></returns>
        public string GetFactValue(string browserInstanceId, string factKey)
        {
            lock (_lockObject)
            {
                string retValue = string.Empty;
                try
                {
                    retValue = ActiveXPrefsBizObjectV2Dispatcher(browserInstanceId, proxyToQb.GetFactValue, factKey);
                }
                catch (Exception e)
                {
                    TraceMessage.Error(String.Format("PrefsBizObject:getFactValue Exception occurred, trace={0}", e.ToString()));
                    retValue = string.Empty;
                }
                return retValue;
            }
        }
    }
}
