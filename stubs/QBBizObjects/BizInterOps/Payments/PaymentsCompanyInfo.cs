// Stand-in for QuickBooks' payments business objects (QBBizObjects): PaymentsCompanyInfo; src/ calls none of its members.
namespace QBBizObjects.BizInterOps.Payments
{
    public partial class PaymentsCompanyInfo
    {
    }
}
