// Stand-in for QuickBooks' payments business objects (QBBizObjects): QBPreference; src/ calls none of its members.
namespace QBBizObjects.BizInterOps.Payments
{
    public partial class QBPreference
    {
    }
}
