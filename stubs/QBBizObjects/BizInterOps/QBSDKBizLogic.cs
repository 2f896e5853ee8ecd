// Stand-in for QuickBooks' qbXML request processor ActiveX (QBBizObjects): src/ calls none of its members.
namespace QBBizObjects.BizInterOps
{
    public partial class QBSDKBizLogic
    {
    }
}
