// Stand-in for QuickBooks' payments business logic (QBBizObjects, the TerminalDownloadTool ActiveX): reads answer from
// [TDTBizLogic] of the settings file; what the page hands to QuickBooks or the card reader is recorded.
namespace QBBizObjects.BizInterOps
{
    using StandIns;

    public partial class TDTBizLogic
    {
        private static string Read(string key)
        {
            return StandIn.Value("TDTBizLogic", key);
        }

        private static string Write(string call, params object[] args)
        {
            StandIn.Record("QuickBooks", "TDTBizLogic." + call + " " + string.Join(" ", args));
            return Read(call);
        }

        public void SubscribeToNotifications2(string bstrFeature)
        {
            Write("SubscribeToNotifications2", bstrFeature);
        }

        public void SubscribeToNotifications()
        {
            Write("SubscribeToNotifications");
        }

        /// <summary>Payment answers are refused: no status.</summary>
        public string GetPaymentIdentityStatus()
        {
            return string.Empty;
        }

        /// <summary>[TDTBizLogic] GetQBUserData.&lt;data&gt;</summary>
        public string GetQBUserData(string bstrData)
        {
            return Read("GetQBUserData." + bstrData);
        }

        public string isRealmMergeLinkingEnabled()
        {
            return Read("isRealmMergeLinkingEnabled");
        }

        public string GetBalanceForAccountType(string bstrAccountData)
        {
            return Read("GetBalanceForAccountType");
        }

        public string CreateTxns(string txnRequests, bool bFullResponse)
        {
            return Write("CreateTxns", txnRequests, bFullResponse);
        }

        public string SavePaymentTxn(string bstrRequest)
        {
            return Write("SavePaymentTxn", bstrRequest);
        }

        public void CreateAccount(string bstrAccountName, string bstrAccountType, string bstrAccountNumber)
        {
            Write("CreateAccount", bstrAccountName, bstrAccountType, bstrAccountNumber);
        }

        public string GetReconPaymentData()
        {
            return Read("GetReconPaymentData");
        }

        public string GetReconPaymentParams(bool IsAccountDefault)
        {
            return Read("GetReconPaymentParams");
        }

        public void OpenTxnForm(string txnType, string txnID)
        {
            Write("OpenTxnForm", txnType, txnID);
        }

        public string ProcessQBRequest(string bstrRequest)
        {
            return Write("ProcessQBRequest", bstrRequest);
        }

        public void SetCustomerSearchResult(string bstrCustomerSearchResult)
        {
            Write("SetCustomerSearchResult", bstrCustomerSearchResult);
        }

        public void SetCustomerListData(string bstrCustomerData)
        {
            Write("SetCustomerListData", bstrCustomerData);
        }

        public void SetItemListData(string bstrItemData)
        {
            Write("SetItemListData", bstrItemData);
        }

        public void SetCustomerData(string bstrCustomerData)
        {
            Write("SetCustomerData", bstrCustomerData);
        }

        public void SetLineItemsSearchResult(string bstrLineItemsSearchResult)
        {
            Write("SetLineItemsSearchResult", bstrLineItemsSearchResult);
        }

        public void NotifyTransactionChanged(string bstrTransInfo)
        {
            Write("NotifyTransactionChanged", bstrTransInfo);
        }

        public void SetReconFeeData(string bstrFeeData)
        {
            Write("SetReconFeeData", bstrFeeData);
        }

        public void SetReconBatchData(string bstrBatchData)
        {
            Write("SetReconBatchData", bstrBatchData);
        }

        public void SetReconPaymentData(string paymentData, string undepFundsStartDate, bool isUndepFundsAccntDefault)
        {
            Write("SetReconPaymentData", paymentData, undepFundsStartDate, isUndepFundsAccntDefault);
        }

        public void SetTransactionID(string bstrTransactionID)
        {
            Write("SetTransactionID", bstrTransactionID);
        }

        public void setEInvoicedTransactionData(string bstrEInvoicedTransactionData)
        {
            Write("setEInvoicedTransactionData", bstrEInvoicedTransactionData);
        }

        // the EMV card reader
        public void StartEMV(string bstrTransactionAmt)
        {
            Write("StartEMV", bstrTransactionAmt);
        }

        public string EMVProcessorResult()
        {
            return Read("EMVProcessorResult");
        }

        public void ConnectDevice()
        {
            Write("ConnectDevice");
        }

        public void DisconnectDevice()
        {
            Write("DisconnectDevice");
        }

        public void InitializeSession()
        {
            Write("InitializeSession");
        }

        public void ResetSession()
        {
            Write("ResetSession");
        }

        public void CancelCheckCard()
        {
            Write("CancelCheckCard");
        }

        public void HandleAidSelecttion()
        {
            Write("HandleAidSelecttion");
        }

        public void ShowFinalConfirmationWindow()
        {
            Write("ShowFinalConfirmationWindow");
        }

        public void SendOnlineProcessResult(string bstrProcessingRes)
        {
            Write("SendOnlineProcessResult", bstrProcessingRes);
        }

        public string EMVGetCardParameters()
        {
            return Read("EMVGetCardParameters");
        }

        public string EMVGetBatchData()
        {
            return Read("EMVGetBatchData");
        }

        public string DecodeTlvData(string bstrData, string bstrTags)
        {
            return Read("DecodeTlvData");
        }

        public void GetEmvDeviceInfo()
        {
            Write("GetEmvDeviceInfo");
        }

        /// <summary>A card token from the payments server: recorded, and refused (no token).</summary>
        public string GetCardBasedToken(string header, string body)
        {
            Write("GetCardBasedToken", header, body);
            return string.Empty;
        }
    }
}
