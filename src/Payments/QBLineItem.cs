/*
 * Lets browser pages search line-item names. SearchQBLineItemName logs the query and limit,
 * forwards them with the browser instance id to its own ProxyToQb, and returns string.Empty if the
 * proxy throws. The object reports version 1.0 through the two version methods.
 */
namespace QuickBooks.AppShell.Plugins.Payments 
{
    using ManagedCommon.Utils;
    using ManagedCommon.Utils.Tracing;
    using System;
    public class QBLineItem
    {
        public const int MAJOR_OBJECT_VERSION = 1;
        public const int MINOR_OBJECT_VERSION = 0;
        /// <summary>
        /// Each QBLineItem creates its own proxy instead of sharing one with QBCustomer.
        /// </summary>
        private ProxyToQb proxyToQb = new ProxyToQb();
        public int getObjectVersionMajor()
        {
            return MAJOR_OBJECT_VERSION;
        }

        public int getObjectVersionMinor()
        {
            return MINOR_OBJECT_VERSION;
        }
        public string SearchQBLineItemName(string QBQuery, int QBLimit, string QBBrowserInstanceId)
        {
            try
            {
                TraceMessage.Info("SolviRex-QBCustomer:SearchQBLineItemName:" +
                    "running query:" + QBQuery + ",limit:" + QBLimit + ",QBBrowserInstanceId:" + QBBrowserInstanceId);
                return proxyToQb.SearchQBLineItemName(QBQuery, QBLimit, QBBrowserInstanceId);
            }
            catch (Exception ex)
            {
                // Both log messages carry the SolviRex-QBCustomer prefix, so line-item failures
                // show up under the same prefix as customer queries.
                TraceMessage.Error("Exception in SolviRex-QBCustomer:SearchQBLineItemName:"+ex);
            }
            return string.Empty;
        }
    }
}
