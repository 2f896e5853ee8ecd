/*
 * Serves customer lookups, SDK requests and payment-reconciliation queries to browser pages by
 * forwarding each call to a ProxyToQb owned by the object. Every public method logs its arguments,
 * calls the proxy, and on an exception logs it and returns a fallback instead of throwing. The
 * lower-case-named query methods fall back to null, while the PascalCase methods taking a browser
 * instance id fall back to string.Empty. createCustomer, trackPaymentLink and executeSDKRequest
 * instead route their work through UserControlDispatcher, which runs a private delegate on the UI
 * thread of the browser control found by id.
 */
namespace QuickBooks.AppShell.Plugins.Payments 
{
    using System;
    using System.Linq;
    using ManagedCommon.Utils;
    using Newtonsoft.Json;
    using ManagedCommon.Utils.Tracing;
    using QuickBooks.Browser;
    using System.Windows.Controls;
    using QBBizObjects.Utils;


    public class QBCustomer
    {
        /// <summary>
        /// As a public const, its value is copied into any assembly that references it at compile
        /// time. Changing it only takes effect for callers once they are rebuilt.
        /// </summary>
        public const int MAJOR_OBJECT_VERSION = 3;       
        /// <summary>
        /// One string in, one string out, so each dispatched operation can share
        /// UserControlDispatcher. Operations that need no input take string.Empty.
        /// </summary>
        private delegate string QBCustomerDispatcherDelgate(string param);
        /// <summary>
        /// Created with each QBCustomer, so separate QBCustomer objects do not share a proxy.
        /// </summary>
        private ProxyToQb proxyToQb = new ProxyToQb();

        /// <summary>
        /// Generic delgate to dispatch work on the UI thread
        /// </summary>
        /// <param name="browserInstanceId"></param>
        /// <param name="qbCustomerDelegate"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private string UserControlDispatcher(string browserInstanceId, QBCustomerDispatcherDelgate qbCustomerDelegate, string param)
        {
            // Captured by the lambda below. Dispatcher.Invoke is synchronous, so the assignment
            // made on the UI thread is visible when this method returns. The value stays
            // string.Empty if no control is found.
            string retValue = string.Empty;

            UserControl pUserControl = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
            if (pUserControl != null)
            {
                // Invoke blocks the calling thread until the delegate has run on the control's UI
                // thread. When already on that thread, it runs the delegate directly. An exception
                // the delegate lets escape is rethrown here to the caller.
                pUserControl.Dispatcher.Invoke((Action)(() =>  //Webpage triggers on non-ui thread. This ensures that we use the ui for invoking our ui actions/
                {
                    retValue = qbCustomerDelegate(param);
                }));
            }
            else
            {
                // No exception is raised, so the caller gets the initial string.Empty.
                TraceMessage.Error("Usercontrol NOT found with specified browserid");
            } //end outer if - user control null check                               

            return retValue;
        }

        public int getObjectVersionMajor()
        {
            return MAJOR_OBJECT_VERSION;
        }

        public int getObjectVersionMinor()
        {
            // Combined with the major const, the reported object version is 3.0.
            return 0;
        }

        public string getAllCustomerNamesInBatch(int nStartingPos, int nBatchCount)
        {
            try
            {
                TraceMessage.Info("getAllCustomerNamesBatch:"
                    +"  nStartingPos:"+nStartingPos
                    +", nBatchCount:"+nBatchCount);
                // Start position and batch count pass through unchanged; no range check is made
                // here.
                return proxyToQb.GetAllCustomerNamesInBatch(nStartingPos, nBatchCount);
            }
            catch (Exception ex)
            {
                TraceMessage.Warning("Exception in getAllCustomerNamesBatch: " + ex);
            }
            // Reached only after the proxy threw, so callers of this method receive null on
            // failure.
            return null;
        }

        public string searchCustomerName(string query, int limit, bool includeJob)
        {
            try
            {
                TraceMessage.Info("searchCustomerName:"
                    + " running query:" + query + ", limit:" + limit + ", includeJob:" + includeJob);
                // Query, limit and includeJob are forwarded as given, after being written to the
                // trace log.
                return proxyToQb.SearchCustomerName(query, limit, includeJob);
            }
            catch (Exception ex)
            {
                TraceMessage.Warning("Exception in searchCustomerName: " + ex);
            }
            return null;
        }

        public string getCustomerInfo(string customerName)
        {
            try
            {
                TraceMessage.Info("getCustomerInfo:"
                    + " fetch details of this customer:" + customerName);
                return proxyToQb.GetCustomerInfo(customerName);
            }
            catch (Exception ex)
            {
                TraceMessage.Warning("Exception in getCustomerInfo: " + ex);
            }
            // Null here means the proxy call threw, as in the other lower-case lookups.
            return null;
        }
        public string createCustomer(string browserInstanceId, string customerJson)
        {
            // Stays string.Empty only if building the delegate or the dispatch itself throws. A
            // missing control also yields string.Empty, while null comes from the delegate after a
            // proxy exception.
            string retValue = string.Empty;
            try
            {
                QBCustomerDispatcherDelgate qbCustomerDelegate = new QBCustomerDispatcherDelgate(createCustomerDelegate);
                // The customer JSON travels as the delegate parameter and reaches
                // createCustomerDelegate unchanged on the UI thread.
                retValue = UserControlDispatcher(browserInstanceId, qbCustomerDelegate, customerJson);
            }
            catch (Exception ex)
            {
                TraceMessage.Warning("Exception in createCustomer: " + ex);
            }

            return retValue;
        }
        public string getCustomerInfoByIds(string customerJson)
        {
            try
            {
                TraceMessage.Info("getCustomerInfoByIds:"
                    + " fetch details of these customer:" + customerJson);
                // The whole JSON payload is logged and forwarded; this class does not parse it.
                return proxyToQb.GetCustomerInfoByIds(customerJson);
            }
            catch (Exception ex)
            {
                TraceMessage.Warning("Exception in getCustomerInfo: " + ex);
            }
            return null;
        }
        /// <summary>
        /// Runs on the UI thread through UserControlDispatcher. Its own catch means proxy
        /// exceptions surface as a null result rather than propagating through Dispatcher.Invoke.
        /// </summary>
        private string createCustomerDelegate(string customerJson)
        {
            try
            {
                TraceMessage.Info("createCustomer:"
                    + " create customer:" + customerJson);
                return proxyToQb.CreateCustomer(customerJson);
            }
            catch (Exception ex)
            {
                TraceMessage.Warning("Exception in createCustomer: " + ex);
            }
            return null;
        }

        public string trackPaymentLink(string browserInstanceId)
        {
            string retValue = string.Empty;
            try
            {
                QBCustomerDispatcherDelgate qbCustomerDelegate = new QBCustomerDispatcherDelgate(trackPaymentLinkDelegate);
                // Passes string.Empty because the delegate uses its parameter only in the log
                // line.
                retValue = UserControlDispatcher(browserInstanceId, qbCustomerDelegate, string.Empty);
            }
            catch (Exception ex)
            {
                TraceMessage.Warning("Exception in trackPaymentLink: " + ex);
            }

            return retValue;
        }
        /// <summary>
        /// The parameter is unused except for tracing; it exists only to match the delegate
        /// signature.
        /// </summary>
        private string trackPaymentLinkDelegate(string dummy)
        {
            try
            {
                TraceMessage.Info("trackPaymentLinks:"
                    + " track payment link " + dummy);
                return proxyToQb.TrackPaymentLink();
            }
            catch (Exception ex)
            {
                TraceMessage.Warning("Exception in trackPaymentLinkDelegate: " + ex);
            }
            return null;
        }

        public string executeSDKRequest(string browserInstanceId, string request)
        {
            string retValue = string.Empty;
            try
            {
                QBCustomerDispatcherDelgate qbCustomerDelegate = new QBCustomerDispatcherDelgate(executeSDKRequestDelegate);
                // The request string is handed to the UI-thread delegate unchanged.
                retValue = UserControlDispatcher(browserInstanceId, qbCustomerDelegate, request);
            }
            catch (Exception ex)
            {
                TraceMessage.Warning("Exception in executeSDKRequest: " + ex);
            }

            return retValue;
        }
        private string executeSDKRequestDelegate(string request)
        {
            try
            {
                TraceMessage.Info("Process executeSDKRequest");
                // Filled by the ref argument. If the SDK call leaves it untouched, string.Empty is
                // returned rather than null.
                string response = string.Empty;
                // The SDK request is run under the caller name "QBDTInternalPlugin", and the
                // response string is written back through the ref parameter.
                QBSDKBizLogicUtil.ExecuteSDKRequest("QBDTInternalPlugin", request, ref response);
                return response;
            }
            catch (Exception ex)
            {
                TraceMessage.Warning("Exception in executeSDKRequestDelegate: " + ex);
            }
            // Null means the SDK call threw. This null passes back through the dispatcher and
            // becomes the executeSDKRequest result.
            return null;
        }

        /// <summary>
        /// Get Quickbooks Customers Data by customer Name
        /// </summary>
        /// <param name="QBCustomerName">Quickbooks Customer Name</param>
        /// <param name="QBBrowserInstanceId">QBBrowser Instance Id</param>
        /// <returns></returns>
        public string GetQBCustomersData(string QBCustomerName, string QBBrowserInstanceId)
        {
            // Unlike the dispatched methods, this calls the proxy on the calling thread and passes
            // the browser instance id along instead of using it here.
            try
            {
                TraceMessage.Info("SolviRex-QBCustomer:GetQBCustomersData:Fetching Details of this customer:" + QBCustomerName+",QBBrowserInstanceId:"+ QBBrowserInstanceId);
                return proxyToQb.GetQBCustomersData(QBCustomerName,QBBrowserInstanceId);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in SolviRex-QBCustomer:GetQBCustomersData:"+ex);
            }
            // These browser-id methods return string.Empty on failure, unlike the lower-case
            // lookups that return null.
            return string.Empty;
        }

        /// <summary>
        /// Search QB Customer Name
        /// </summary>
        /// <param name="Query">Search Query</param>
        /// <param name="Limit">Search Count</param>
        /// <param name="IncludeJob">Search Query</param>
        /// <param name="QBBrowserInstanceId">QBBrowser Instance Id</param>
        /// <returns></returns>
        public string SearchQBCustomersName(string Query, int Limit, bool IncludeJob, string QBBrowserInstanceId)
        {
            try
            {
                TraceMessage.Info("SolviRex-QBCustomer:SearchQBCustomersName:" +
                    "running query:" + Query + ",limit:" + Limit + ",includeJob:" + IncludeJob+",QBBrowserInstanceId:"+ QBBrowserInstanceId);
                // Limit and IncludeJob are passed through without validation, together with the
                // browser instance id as the last argument.
                return proxyToQb.SearchQBCustomersName(Query, Limit, IncludeJob, QBBrowserInstanceId);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in SolviRex-QBCustomer:SearchQBCustomersName:" + ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Get All Quickbooks Customers Data
        /// </summary>
        /// <param name="QBBrowserInstanceId">QBBrowser Instance Id</param>
        /// <param name="nStartingPos">starting position</param>
        /// <param name="nBatchCount">batch count</param>
        /// <returns></returns>
        public string GetAllQBCustomersData(string QBBrowserInstanceId, int nStartingPos, int nBatchCount)
        {
            try
            {
                TraceMessage.Info("SolviRex-QBCustomer:GetAllQBCustomersData:nStartingPos:"+ nStartingPos + ",nBatchCount:" + nBatchCount + ",QBBrowserInstanceId:" + QBBrowserInstanceId);
                // Argument order differs from the other browser-id methods: the browser instance
                // id comes first here and in GetAllQBCustomerNames, but last elsewhere.
                return proxyToQb.GetAllQBCustomersData(QBBrowserInstanceId,nStartingPos, nBatchCount);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in SolviRex-QBCustomer:GetAllQBCustomersData:" + ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Get All Quickbooks Customer Names
        /// </summary>
        /// <param name="QBBrowserInstanceId">QBBrowser Instance Id</param>
        /// <param name="nStartingPos">starting position</param>
        /// <param name="nBatchCount">batch count</param>
        public string GetAllQBCustomerNames(string QBBrowserInstanceId, int nStartingPos, int nBatchCount)
        {
            try
            {
                TraceMessage.Info("SolviRex-QBCustomer:GetAllQBCustomerNames:nStartingPos:" + nStartingPos + ",nBatchCount:" + nBatchCount+ ",QBBrowserInstanceId:"+ QBBrowserInstanceId);
                // Same argument order as GetAllQBCustomersData, with the browser instance id
                // first.
                return proxyToQb.GetAllQBCustomerNames(QBBrowserInstanceId, nStartingPos, nBatchCount);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in SolviRex-QBCustomer:GetAllQBCustomerNames:" + ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// TO Get EInvoice Transactions For Recon
        /// </summary>
        /// <param name="eInvoicedStartDate">eInvoiced start date</param>
        /// <param name="eInvoicedEndDate">eInvoiced end date</param>
        /// <param name="nStartingRecNum">Starting Recnum</param>
        /// <param name="nMaxRetCount">limit</param>
        /// <param name="QBBrowserInstanceId">QBBrowser Instance Id</param>
        public string GetEInvoicedTransactionsForRecon(string eInvoicedStartDate, string eInvoicedEndDate, int nStartingRecNum, int nMaxRetCount, string QBBrowserInstanceId)

        {
            try
            {
                TraceMessage.Info("SolviRex-QBCustomer:GetEInvoicedTransactionsForRecon" +
                    ":eInvoicedStartDate:" + eInvoicedStartDate
                    + ",eInvoicedEndDate:" + eInvoicedEndDate
                    + ",nStartingRecNum :" + nStartingRecNum
                    + ",nMaxRetCount:" + nMaxRetCount
                    + ",QBBrowserInstanceId:" + QBBrowserInstanceId
                    );
                // Both dates stay strings, and the record number and maximum count are forwarded
                // as given, in the order received.
                return proxyToQb.GetEInvoicedTransactionsForRecon(eInvoicedStartDate, eInvoicedEndDate, nStartingRecNum, nMaxRetCount, QBBrowserInstanceId);

            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in SolviRex-QBCustomer:GetEInvoicedTransactionsForRecon:" + ex);
            }

            // Reached only when the proxy threw; the error was logged above.
            return string.Empty;
        }
        /// <summary>
        /// Get Recon Payment Data from Quickbooks
        /// </summary>
        /// <param name="eClearedTxnStartDate">eCleared Txn Start Date</param>
        /// <param name="eUnclearedTxnStartDate">eUncleared Txn Start Date</param>
        /// <param name="eTxnEndDate">eTxn End Date</param>
        /// <param name="QBBrowserInstanceId">QBBrowser Instance Id</param>
        /// <returns></returns>
        public string GetReconPaymentDataFromQuickBooks(string eClearedTxnStartDate, string eUnclearedTxnStartDate, string eTxnEndDate,string QBBrowserInstanceId)

        {
            try
            {
                TraceMessage.Info("SolviRex-QBCustomer:GetReconPaymentDataFromQuickBooks:" +
                    "ClearedTxnstartDate:" + eClearedTxnStartDate
                    + ",UnClearedTxnstartDate:" + eUnclearedTxnStartDate
                    + ",TxnEndDate" + eTxnEndDate
                    + ",QBBrowserInstanceId:" + QBBrowserInstanceId
                    );
                // The three date strings are forwarded in the same order as the parameters,
                // followed by the browser instance id.
                return proxyToQb.GetReconPaymentDataFromQuickBooks(eClearedTxnStartDate, eUnclearedTxnStartDate, eTxnEndDate, QBBrowserInstanceId);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in SolviRex-QBCustomer:GetReconPaymentDataFromQuickBooks:" + ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Get Recon Fee Data From Quickbooks
        /// </summary>
        /// <param name="startdateStr">Recon process Start date</param>
        /// <param name="enddateStr">Recon process End date</param>
        /// <param name="QBBrowserInstanceId">QBBrowser Instance Id</param>
        /// <returns></returns>
        public string GetReconFeeDataFromQuickBooks(string startdateStr, string enddateStr, string QBBrowserInstanceId)
        {
            try
            {
                TraceMessage.Info("SolviRex-QBCustomer:GetReconFeeDataFromQuickBooks:" +
                    "startdateStr:" + startdateStr
                    + ",enddateStr:" + enddateStr
                    + ",QBBrowserInstanceId:" + QBBrowserInstanceId
                    );
                // Fee and batch queries share one signature: start date string, end date string,
                // browser instance id.
                return proxyToQb.GetReconFeeDataFromQuickBooks(startdateStr, enddateStr, QBBrowserInstanceId);
            }
            catch(Exception ex)
            {
                TraceMessage.Error("Exception in SolviRex-QBCustomer:GetReconFeeDataFromQuickBooks"+ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Get Recon Batch Data From Quickbooks
        /// </summary>
        /// <param name="startdateStr">Recon process Start date</param>
        /// <param name="enddateStr">Recon process End date</param>
        /// <param name="QBBrowserInstanceId">QBBrowser Instance Id</param>
        /// <returns></returns>
        public string GetReconBatchDataFromQuickBooks(string startdateStr, string enddateStr, string QBBrowserInstanceId)
        {
            try
            {
                TraceMessage.Info("SolviRex-QBCustomer:GetReconBatchDataFromQuickBooks:" +
                    "startdateStr:" + startdateStr
                    + ",enddateStr:" + enddateStr
                    + ",QBBrowserInstanceId:" + QBBrowserInstanceId
                    );
                // Forwarded in the same order as the fee query; only the proxy method differs.
                return proxyToQb.GetReconBatchDataFromQuickBooks(startdateStr, enddateStr, QBBrowserInstanceId);
            }
            catch(Exception ex)
            {
                TraceMessage.Error("Exception in SolviRex-QBCustomer:GetReconBatchDataFromQuickBooks:"+ex);
            }
            return string.Empty;
        }
        /// <summary>
        /// Get QBTransaction ID for RecNo
        /// </summary>
        /// <param name="recNo">RecNo</param>
        /// <param name="QBBrowserInstanceId">QBBrowser Instance Id</param>
        /// <returns></returns>
        public string GetQBTransactionIDForRecNum(string recNo, string QBBrowserInstanceId)
        {
            try
            {
                TraceMessage.Info("SolviRex-QBCustomer:GetQBTransactionIDForRecNum:" +
                    "RecNum:" + recNo
                    + ",QBBrowserInstanceId:" + QBBrowserInstanceId
                    );
                // The record number is a string here and is forwarded without conversion to a
                // number.
                return proxyToQb.GetQBTransactionIDForRecNum(recNo, QBBrowserInstanceId);
            }
            catch(Exception ex)
            {
                TraceMessage.Error("Exception in SolviRex-QBCustomer:GetQBTransactionIDForRecNum:" + ex);
            }
            // string.Empty on failure, matching the other browser-id methods.
            return string.Empty;
        }
    }
}
