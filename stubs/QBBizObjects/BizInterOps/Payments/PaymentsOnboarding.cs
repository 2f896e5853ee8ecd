// Stand-in for QuickBooks' payments business objects (QBBizObjects): PaymentsOnboarding, values for the page from
// [PaymentsOnboarding] of the settings file.
namespace QBBizObjects.BizInterOps.Payments
{
    using StandIns;

    public partial class PaymentsOnboarding
    {
        public string getValueByKey(string key)
        {
            return StandIn.Value("PaymentsOnboarding", key);
        }
    }
}
