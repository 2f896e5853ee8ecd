// Stand-in for QuickBooks' payments business object QBPreference: a base of JS objects; src/ calls none of its members.
namespace QBBizObjects.BizInterOps.Payments
{
    public partial class QBPreference
    {
    }
}
