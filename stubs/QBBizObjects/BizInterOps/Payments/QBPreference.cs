// Stand-in for QuickBooks' business objects: the preference object that JS objects derive from (no member is called).
namespace QBBizObjects.BizInterOps.Payments
{
    public partial class QBPreference
    {
    }
}
