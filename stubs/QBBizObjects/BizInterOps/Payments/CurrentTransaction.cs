// Stand-in for QuickBooks' payments business objects (QBBizObjects): CurrentTransaction; src/ calls none of its members.
namespace QBBizObjects.BizInterOps.Payments
{
    public partial class CurrentTransaction
    {
    }
}
