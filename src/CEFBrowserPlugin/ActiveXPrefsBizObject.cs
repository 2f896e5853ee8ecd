using System;
using System.Linq;
using System.Text;
using ManagedCommon.Utils.Tracing;
using QBBizObjects.Utils;
using ManagedCommon.Utils;
using System.Xml;
using System.IO;

namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "ActiveXPrefsBizObject")]
    public class ActiveXPrefsBizObject
    {
        private Interop.QBPrefs.Preferences prefs = new Interop.QBPrefs.Preferences();
        private ProxyToQb proxyToQb = new ProxyToQb();
        public ActiveXPrefsBizObject()
        {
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
            bool retval = false;
            try
            {
                retval = proxyToQb.isInProductMessagingEnabled();
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::inProductMessagingEnabled some problem occured :" + e.Message);
            }
            return retval;
                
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
        /// Expose as Property in Javascript
        /// </summary>
        public bool IsSampleCompany
        {
            get 
            {
                bool retVal = false;
                try
                {
                    retVal = proxyToQb.IsSampleCoFile();
                }
                catch (Exception e)
                {
                    TraceMessage.Error("PrefsBizObject::isSampleCompany some problem occured :" + e.Message);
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
        public bool IsComponentMaximized(string pageID, string componentID)
        {
            bool retVal = false;
            try
            {
                retVal = proxyToQb.isComponentMaximized(pageID, componentID, true);
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::isComponentMaximized some problem occured :" + e.Message);
            }
            return retVal;
        }
        /// <summary>
        /// Expose as Method in Javascript
        /// </summary>
        public bool ComponentIsMaximized(string pageID, string componentID, bool value)
        {
            bool retVal = false;
            try
            {
                retVal = proxyToQb.ComponentIsMaximized(pageID, componentID, value);
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::componentIsMaximized some problem occured :" + e.Message);
            }
            return retVal;
        }
        /// <summary>
        /// Expose as Method in Javascript
        /// </summary>
        public string GetUserPreference(string prefKey)
        {
            string retVal = string.Empty;
            try
            {
                QBBizObjects.Utils.ProxyToQB QbUtils = new QBBizObjects.Utils.ProxyToQB();
                System.Text.StringBuilder prefValue = new System.Text.StringBuilder();
                QbUtils.GetUserPreferences(prefKey, prefValue);
                retVal = prefValue == null ? null : prefValue.ToString();
            }
            catch (Exception e)
            {
                TraceMessage.Error(String.Format("PrefsBizObject:getUserPreference Exception occurred, preference={0}, trace={1}", prefKey, e.ToString()));
            }
            return retVal;
       }
        /// <summary>
        /// Expose as Method in Javascript
        /// </summary>
        public void SetUserPreference(string prefKey, string prefVal)
        {
            try
            {
                QBBizObjects.Utils.ProxyToQB QbUtils = new QBBizObjects.Utils.ProxyToQB();
                QbUtils.SetUserPreferences(prefKey, prefVal);
            }
            catch (Exception e)
            {
                TraceMessage.Error(String.Format("PrefsBizObject:setUserPreference Exception occurred, preference={0}, trace={1}", prefKey, e.ToString()));
            }
        }
        /// <summary>
        /// Expose as Method in Javascript
        /// </summary>
        public bool QBOL(string expression)
        {
            bool retVal = false;
            try
            {
                retVal = proxyToQb.EvaluateAceExpression(expression);
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::qBOL some problem occured :" + e.Message);
            }
            return retVal;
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
        public bool IsCompanyFileOpen()
        {
            bool retVal = false;
            try
            {
                retVal = proxyToQb.isCompanyFileOpen();
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::isCompanyFileOpen some problem occured :" + e.Message);
            }
            return retVal;
        }
        /// <summary>
        /// Expose as Method in Javascript
        /// </summary>
        public bool IsComponentMaximized2(string pageID, string componentID, bool defValue)
        {
            bool retVal = false;
            try
            {
                retVal = proxyToQb.isComponentMaximized(pageID, componentID, defValue);
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::isComponentMaximized2 some problem occured :" + e.Message);
            }
            return retVal;
        }
        /// <summary>
        /// Get "Include messages in QuickBooks" preference
        /// </summary>
        public bool IsDisabledOTMMsPref()
        {
            bool retVal = false;
            try
            {
                retVal = proxyToQb.isDisabledOTMMsPref();
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::isDisabledOTMMsPref some problem occured :" + e.Message);
            }
            return retVal;
        }
        /// <summary>
        /// Set "Include messages in QuickBooks" preference
        /// </summary>
        public void SetDisabledOTMMsPref(bool value)
        {
            try
            {
                proxyToQb.SetDisabledOTMMsPref(value);
            }
            catch (Exception e)
            {
                TraceMessage.Error("PrefsBizObject::setDisabledOTMMsPref some problem occured :" + e.Message);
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
        public string GetACEValue(string aceKey)
        { 
           try
           {
           return proxyToQb.GetACEVariableValue(aceKey);
            }
           catch(Exception e)
           {
               TraceMessage.Error(String.Format("PrefsBizObject:GetACEValue Exception occurred, trace={0}", e.ToString()));
               return String.Empty;
           }
         }
        /// <summary>
        /// API for Browser to get Facts file value from QB corresponding to particular key
        /// </summary>
        /// <param name="factKey"></param>
        /// <returns></returns>
        public string GetFactValue(string factKey)
        {
            try
            {
                return proxyToQb.GetFactValue(factKey);
            }
            catch (Exception e)
            {
                TraceMessage.Error(String.Format("PrefsBizObject:getFactValue Exception occurred, trace={0}", e.ToString()));
                return string.Empty;
            }
        }
        public string getXMLString(string xmlFilePath)
        {
            try
            {
                // the page reads only XML files inside the program's own folder
                string baseDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseDir += Path.DirectorySeparatorChar;
                }
                string fullPath = Path.GetFullPath(Path.Combine(baseDir, xmlFilePath));
                if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                {
                    TraceMessage.Error("PrefsBizObject:getXMLString the file is outside the program's folder");
                    return string.Empty;
                }
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(fullPath);
                return doc.OuterXml;
            }
            catch (Exception e)
            {
                TraceMessage.Error(String.Format("PrefsBizObject:getXMLString Exception occurred, trace={0}", e.ToString()));
                return string.Empty;
            }
        }
    }
}
