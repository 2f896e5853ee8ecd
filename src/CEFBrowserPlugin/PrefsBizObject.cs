/*
 * Answers preference and company-state queries from browser pages by delegating to one private
 * ProxyToQb instance. Each proxy-backed method wraps its call in try/catch, logs failures through
 * TraceMessage.Error and returns a fallback of false, 0 or an empty string, so the caller gets a
 * value instead of an exception. Ten methods skip the proxy and return a fixed value or do
 * nothing. executeQBCommandAsync is the only method that leaves the calling thread. It finds the
 * browser control for an instance ID, starts a thread that runs the command on that control's
 * dispatcher, then fires an optional CefSharp JavaScript callback.
 */
using System;
using CefSharp;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using QuickBooks.Browser;
using System.Windows.Controls;
using System.Threading;

namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "PrefsBizObject")]
    public class PrefsBizObject
    {
        /// <summary>
        /// Returns false when the proxy throws, so a false result can mean either that inventory is
        /// off or that the lookup failed. The same pattern holds for the other bool methods below.
        /// </summary>
        public bool inventoryEnabled()
        {
            bool bRet = false;
            try
            {
                bRet = this.proxyToQb.GetIsInventoryEnabled();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::inventoryEnabled some problem occured :" + ex.Message);
            }
            return bRet;
        }

        /// <summary>
        /// Constant false; the proxy is never consulted.
        /// </summary>
        public bool multiplePriceLevelsEnabled()
        {
            return false;
        }

        public bool timeTrackingEnabled()
        {
            bool bEnabled = false;
            try
            {
                bEnabled = this.proxyToQb.IsTimeTrackingEnabled();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::timeTrackingEnabled some problem occured :" + ex.Message);
            }
            return bEnabled;
        }

        public bool accountNumbersEnabled()
        {
            bool bEnabled = false;
            try
            {
                bEnabled = this.proxyToQb.isAccountNumbersEnabled();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::accountNumbersEnabled some problem occured :" + ex.Message);
            }
            return bEnabled;
        }

        public bool inProductMessagingEnabled()
        {
            bool bEnabled = false;
            try
            {
                bEnabled = this.proxyToQb.isInProductMessagingEnabled();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::inProductMessagingEnabled some problem occured :" + ex.Message);
            }
            return bEnabled;
        }

        public bool salesTaxEnabled()
        {
            bool bEnabled = false;
            try
            {
                bEnabled = this.proxyToQb.isSalesTaxEnabled();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::salesTaxEnabled some problem occured :" + ex.Message);
            }
            return bEnabled;
        }

        public bool ten99Enabled()
        {
            bool bEnabled = false;
            try
            {
                bEnabled = this.proxyToQb.isTen99Enabled();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::ten99Enabled some problem occured :" + ex.Message);
            }
            return bEnabled;
        }
        /// <summary>
        /// Is purchase orders enabled?
        /// </summary>
        /// <returns>Boolean that represents state of POs</returns>
        public bool purchaseOrdersEnabled()
        {
            bool bEnabled = false;
            try
            {
                bEnabled = this.proxyToQb.IsPurchaseOrderEnabled();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::purchaseOrdersEnabled some problem occured :" + ex.Message);
            }
            return bEnabled;
        }
        /// <summary>
        /// Currently always returns false.
        /// </summary>
        /// <returns>Boolean that represents state of Estimates</returns>
        public bool estimatesEnabled()
        {
            return false;
        }
        /// <summary>
        /// Payroll state
        /// </summary>
        /// <returns>long representing the payroll state</returns>
        public long payrollState()
        {
            // 0 is what callers receive when getPayrollState throws, so a failed lookup cannot be
            // told apart from a state reported as 0.
            long payrollState = 0;
            try
            {
                payrollState = this.proxyToQb.getPayrollState();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::payrollState some problem occured :" + ex.Message);
            }
            return payrollState;
        }

        public bool productIsPRO()
        {
            bool bPro = false;
            try
            {
                bPro = this.proxyToQb.isProductIsPRO();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::productIsPRO some problem occured :" + ex.Message);
            }
            return bPro;
        }

        public string iPPSignUpUrl()
        {
            string signUpUrl = string.Empty;
            try
            {
                // The sign-up URL comes from GetSBSSettingsUrl keyed by a settings name.
                // mASSignUpUrl uses the same call with a different key. Either returns
                // string.Empty if the lookup throws.
                signUpUrl = this.proxyToQb.GetSBSSettingsUrl("QBBS.IPPSignupURL");
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::iPPSignUpUrl some problem occured :" + ex.Message);
            }
            return signUpUrl;
        }

        public string mASSignUpUrl()
        {
            string signUpUrl = string.Empty;
            try
            {
                signUpUrl = this.proxyToQb.GetSBSSettingsUrl("MAS.SignupURL");
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::mASSignUpUrl some problem occured :" + ex.Message);
            }
            return signUpUrl;
        }

        public bool isSampleCompany()
        {
            bool bSample = false;
            try
            {
                bSample = this.proxyToQb.IsSampleCoFile();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::isSampleCompany some problem occured :" + ex.Message);
            }
            return bSample;
        }

        public bool networkEnabled()
        {
            bool bNetworkEnabled = false;
            try
            {
                bNetworkEnabled = this.proxyToQb.isCompanyNetworkEnabled();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::networkEnabled some problem occured :" + ex.Message);
            }
            return bNetworkEnabled;
        }

        public bool salesOrdersEnabled()
        {
            bool bEnabled = false;
            try
            {
                bEnabled = this.proxyToQb.IsSalesOrderEnabled();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::salesOrdersEnabled some problem occured :" + ex.Message);
            }
            return bEnabled;
        }

        /// <summary>
        /// Constant 0, unlike payrollState, which asks the proxy.
        /// </summary>
        public long deluxePayrollState()
        {
            return 0;
        }

        public bool isComponentMaximized(string pageID, string componentID)
        {
            bool bMax = false;
            try
            {
                // Passes true as the third argument. isComponentMaximized2 exposes that same
                // argument to the caller as defValue. For example, isComponentMaximized2(p, c,
                // true) makes the same proxy call as isComponentMaximized(p, c).
                bMax = this.proxyToQb.isComponentMaximized(pageID, componentID, true);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::isComponentMaximized some problem occured :" + ex.Message);
            }
            return bMax;
        }

        public bool componentIsMaximized(string pageID, string componentID, bool value)
        {
            bool bMax = false;
            try
            {
                // Forwards the caller's value and returns whatever bool the proxy reports. It
                // returns false if the call throws.
                bMax = this.proxyToQb.ComponentIsMaximized(pageID, componentID, value);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::componentIsMaximized some problem occured :" + ex.Message);
            }
            return bMax;
        }

        public string getUserPreference(string prefKey)
        {
            string outString = String.Empty;
            try
            {
                // The proxy fills this builder as an output buffer. If it writes nothing, the
                // method returns "", which is the same as the failure result.
                System.Text.StringBuilder prefVal = new System.Text.StringBuilder();
                this.proxyToQb.GetUserDBPreferences(prefKey, prefVal);
                outString = prefVal != null ? prefVal.ToString() : null;
            }
            catch (Exception e)
            {
                // Unlike most methods here, this logs the preference key and the full exception
                // text including the stack trace, not just ex.Message.
                TraceMessage.Error(String.Format("PrefsBizObject:getUserPreference Exception occurred, preference={0}, trace={1}", prefKey, e.ToString()));
            }
            return outString;
        }

        public void setUserPreference(string prefKey, string prefVal)
        {
            try
            {
                // Failures are only logged. The caller gets no signal that the preference was not
                // stored.
                this.proxyToQb.SetUserDBPreferences(prefKey, prefVal);
            }
            catch (Exception e)
            {
                TraceMessage.Error(String.Format("PrefsBizObject:setUserPreference Exception occurred, preference={0}, trace={1}", prefKey, e.ToString()));
            }
        }

        public bool qBOL(string expression)
        {
            bool bQBOL = false;
            try
            {
                // The expression string is passed unchanged to EvaluateAceExpression. Both a false
                // evaluation and a thrown exception yield false.
                bQBOL = this.proxyToQb.EvaluateAceExpression(expression);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::qBOL some problem occured :" + ex.Message);
            }
            return bQBOL;
        }

        /// <summary>
        /// Returns true for every URL without inspecting it.
        /// </summary>
        public bool linkRequiresInternetConnection(string httpOrQbks2Url)
        {
            return true;
        }

        /// <summary>
        /// Returns an empty string without running anything.
        /// </summary>
        public string executeQbxCommand(string qbxCommand)
        {
            return string.Empty;
        }

        /// <summary>
        /// Accepts its arguments and performs no action, so getVideoViewed below cannot observe
        /// anything stored here.
        /// </summary>
        public void setVideoViewed(string videoName, long qbVersion)
        {
        }

        public long getVideoViewed(string videoName)
        {
            return 0;
        }

        public bool isCompanyFileOpen()
        {
            bool bOpened = false;
            try
            {
                bOpened = this.proxyToQb.isCompanyFileOpen();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::isCompanyFileOpen some problem occured :" + ex.Message);
            }
            return bOpened;
        }

        public bool isComponentMaximized2(string pageID, string componentID, bool defValue)
        {
            bool bMax = false;
            try
            {
                bMax = this.proxyToQb.isComponentMaximized(pageID, componentID, defValue);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::isComponentMaximized2 some problem occured :" + ex.Message);
            }
            return bMax;
        }

        public bool isDisabledOTMMsPref()
        {
            bool bDisabled = false;
            try
            {
                bDisabled = this.proxyToQb.isDisabledOTMMsPref();
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::isDisabledOTMMsPref some problem occured :" + ex.Message);
            }
            return bDisabled;
        }

        public void setDisabledOTMMsPref(bool value)
        {
            try
            {
                this.proxyToQb.SetDisabledOTMMsPref(value);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PrefsBizObject::setDisabledOTMMsPref some problem occured :" + ex.Message);
            }
        }

        /// <summary>
        /// This method and the next two return empty strings without consulting the proxy.
        /// </summary>
        public string getDefaultBankAc()
        {
            return string.Empty;
        }

        public string getDefaultRoutingNum()
        {
            return string.Empty;
        }

        public string getListOfBankAccnts()
        {
            return string.Empty;
        }

        public string getACEValue(string aceKey)
        {
            try
            {
                // The proxy result is returned as-is. Only a thrown exception is turned into
                // String.Empty.
                return this.proxyToQb.GetACEVariableValue(aceKey);
            }
            catch (Exception e)
            {
                TraceMessage.Error(String.Format("PrefsBizObject:GetACEValue Exception occurred, trace={0}", e.ToString()));
                return String.Empty;
            }
        }

        public string getFactValue(string factKey)
        {
            try
            {
                // Same shape as getACEValue: the proxy value is passed through, and String.Empty
                // is returned on exception.
                return this.proxyToQb.GetFactValue(factKey);
            }
            catch (Exception e)
            {
                TraceMessage.Error(String.Format("PrefsBizObject:getFactValue Exception occurred, trace={0}", e.ToString()));
                return String.Empty;
            }
        }

        public void executeQBCommandAsync(string qbCommand, string browserInstanceID, IJavascriptCallback callBack = null)
        {
            // If no control matches browserInstanceID, nothing runs and the callback is never
            // invoked.
            UserControl control = QBBrowser.Instance.GetBrowserControl(browserInstanceID);
            if (control != null)
            {
                // The method returns as soon as this thread starts, so the caller does not wait
                // for the command.
                new Thread(() =>
                {
                    // Dispatcher.Invoke blocks this worker thread until the command has run on the
                    // control's UI thread. As a result, the callback below fires only after
                    // ExecQBCommand returns.
                    control.Dispatcher.Invoke(() =>
                    {
                        // Uses a fresh ProxyToQb instead of the shared field.
                        new ProxyToQb().ExecQBCommand(qbCommand);
                    });

                    // callBack defaults to null. It is skipped when absent or when CanExecute is
                    // false, and ExecuteAsync is started without awaiting its result.
                    if (null != callBack && callBack.CanExecute)
                    {
                        callBack.ExecuteAsync();
                    }
                }).Start();
            }
        }

        /// <summary>
        /// Created once per PrefsBizObject and shared by every proxy-backed method.
        /// executeQBCommandAsync is the exception, because it builds its own.
        /// </summary>
        private ProxyToQb proxyToQb = new ProxyToQb();
    }
}
