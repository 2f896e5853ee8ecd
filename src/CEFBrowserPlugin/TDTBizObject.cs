/*
 * Passes browser-side calls straight through to one TDTBizLogic instance, covering notification
 * subscription, payment and reconciliation data, transaction creation and forms, and EMV
 * card-device operations. Every method forwards its arguments unchanged and returns the delegate's
 * result unmodified, with no validation, conversion or exception handling here. Any exception from
 * TDTBizLogic therefore reaches the caller. Because the delegate is a per-instance field, data set
 * through one TDTBizObject is visible only to later calls on that same instance.
 */
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using QBBizObjects.BizInterOps;

namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "TDTBizObject")]
    public class TDTBizObject
    {
        /// <summary>
        /// Created with the object and never replaced. It holds whatever state the Set* calls
        /// establish for later Get* or processing calls on this instance.
        /// </summary>
        private TDTBizLogic bizObj = new TDTBizLogic();

        public void SubscribeToNotifications2(string bstrFeature)
        {
            // The feature string is forwarded as given. No null or empty check is made before the
            // delegate sees it.
            bizObj.SubscribeToNotifications2(bstrFeature);
        }

        public void SubscribeToNotifications()
        {
            bizObj.SubscribeToNotifications();
        }

        public string GetPaymentIdentityStatus()  
        {
            return bizObj.GetPaymentIdentityStatus();
        }

        public string GetQBUserData(string bstrData)
        {
            return bizObj.GetQBUserData(bstrData);
        }

        public string isRealmMergeLinkingEnabled()
        {
            // Returns a string rather than a bool, because the delegate's result is passed through
            // untouched.
            return bizObj.isRealmMergeLinkingEnabled();
        }

        public string GetBalanceForAccountType(string bstrAccountData)
        {
            return bizObj.GetBalanceForAccountType(bstrAccountData);
        }

        public string CreateTxns(string txnRequests, bool bFullResponse)
        {
            // txnRequests and the bFullResponse flag go through unchanged. Any parsing or shaping
            // of the response happens in TDTBizLogic.
            return bizObj.CreateTxns(txnRequests, bFullResponse);
        }

        public string SavePaymentTxn(string bstrRequest)
        {
            return bizObj.SavePaymentTxn(bstrRequest);
        }

        public void CreateAccount(string bstrAccountName, string bstrAccountType, string bstrAccountNumber)
        {
            // No result is returned, so the caller cannot learn from this call whether the account
            // was created.
            bizObj.CreateAccount(bstrAccountName, bstrAccountType, bstrAccountNumber);
        }

        public string GetReconPaymentData()
        {
            return bizObj.GetReconPaymentData();
        }

        public string GetReconPaymentParams(bool IsAccountDefault)
        {
            // IsAccountDefault is forwarded unchanged and selects nothing in this class.
            return bizObj.GetReconPaymentParams(IsAccountDefault);
        }

        public void OpenTxnForm(string txnType, string txnID)
        {
            bizObj.OpenTxnForm(txnType, txnID);
        }
        public string ProcessQBRequest(string bstrRequest)
        {
            return bizObj.ProcessQBRequest(bstrRequest);
        }

        public void SetCustomerSearchResult(string bstrCustomerSearchResult)
        {
            // This and the following Set* methods only hand their string to the delegate. They
            // return nothing, and any parsing of the data happens inside TDTBizLogic.
            bizObj.SetCustomerSearchResult(bstrCustomerSearchResult);
        }

        public void SetCustomerListData(string bstrCustomerData)
        {
            bizObj.SetCustomerListData(bstrCustomerData);
        }

        public void SetItemListData(string bstrItemData)
        {
            bizObj.SetItemListData(bstrItemData);
        }

        public void SetCustomerData(string bstrCustomerData)
        {
            bizObj.SetCustomerData(bstrCustomerData);
        }

        public void SetLineItemsSearchResult(string bstrLineItemsSearchResult)
        {
            bizObj.SetLineItemsSearchResult(bstrLineItemsSearchResult);
        }

        public void NotifyTransactionChanged(string bstrTransInfo)
        {
            bizObj.NotifyTransactionChanged(bstrTransInfo);
        }

        public void SetReconFeeData(string bstrFeeData)
        {
            bizObj.SetReconFeeData(bstrFeeData);
        }

        public void SetReconBatchData(string bstrBatchData)
        {
            bizObj.SetReconBatchData(bstrBatchData);
        }

        public void SetReconPaymentData(string paymentData, string undepFundsStartDate, bool isUndepFundsAccntDefault)
        {
            // The three values are forwarded in the same order they arrive. The start date stays a
            // string and is not parsed here.
            bizObj.SetReconPaymentData(paymentData, undepFundsStartDate, isUndepFundsAccntDefault);
        }

        public void SetTransactionID(string bstrTransactionID)
        {
            bizObj.SetTransactionID(bstrTransactionID);
        }

        public void setEInvoicedTransactionData(string bstrEInvoicedTransactionData)
        {
            bizObj.setEInvoicedTransactionData(bstrEInvoicedTransactionData);
        }

        public void StartEMV(string bstrTransactionAmt)
        {
            // The amount arrives and leaves as a string. No numeric parsing or range check happens
            // in this class.
            bizObj.StartEMV(bstrTransactionAmt);
        }
        public string EMVProcessorResult()
        {
            return bizObj.EMVProcessorResult();
        }
        public void ConnectDevice()
        {
            bizObj.ConnectDevice();
        }
        public void DisconnectDevice()
        {
            bizObj.DisconnectDevice();
        }
        public void InitializeSession()
        {
            bizObj.InitializeSession();
        }
        public void ResetSession()
        {
            bizObj.ResetSession();
        }
        public void CancelCheckCard()
        {
            bizObj.CancelCheckCard();
        }
        public void HandleAidSelecttion()
        {
            // The member name is used exactly as TDTBizLogic declares it.
            bizObj.HandleAidSelecttion();
        }
        public void ShowFinalConfirmationWindow()
        {
            bizObj.ShowFinalConfirmationWindow();
        }
        public void SendOnlineProcessResult(string bstrProcessingRes)
        {
            bizObj.SendOnlineProcessResult(bstrProcessingRes);
        }
        public string EMVGetCardParameters()
        {
            return bizObj.EMVGetCardParameters();
        }

        public string EMVGetBatchData()
        {
            return bizObj.EMVGetBatchData();
        }

        public string DecodeTlvData(string bstrData, string bstrTags)
        {
            // Both the data and the tag list are forwarded as strings, and the delegate's decoded
            // string is returned unchanged.
            return bizObj.DecodeTlvData(bstrData, bstrTags);
        }

        public void GetEmvDeviceInfo()
        {
            bizObj.GetEmvDeviceInfo();
        }

        public string GetCardBasedToken(string header, string body)
        {
            // header and body are forwarded unchanged, and the token string comes back exactly as
            // the delegate returns it.
            return bizObj.GetCardBasedToken(header, body);
        }

    }
}
