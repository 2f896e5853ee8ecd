// Stand-in for QuickBooks' payments business objects (QBBizObjects): ECheckBizLogic; src/ calls none of its members.
namespace QBBizObjects.BizInterOps.Payments
{
    public partial class ECheckBizLogic
    {
    }
}
