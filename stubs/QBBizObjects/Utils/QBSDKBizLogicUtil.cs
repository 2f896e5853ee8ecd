// Stand-in for QuickBooks' business-object SDK helper (QBBizObjects): a qbXML request goes to the request processor
// stand-in (Interop.QBXMLRP2.RequestProcessor2) in a session of its own.
namespace QBBizObjects.Utils
{
    using Interop.QBXMLRP2;

    public partial class QBSDKBizLogicUtil
    {
        public static void ExecuteSDKRequest(string appName, string request, ref string response)
        {
            var processor = new RequestProcessor2();
            processor.OpenConnection(string.Empty, appName);
            string ticket = processor.BeginSession(string.Empty, null);
            response = processor.ProcessRequest(ticket, request);
            processor.EndSession(ticket);
            processor.CloseConnection();
        }
    }
}
