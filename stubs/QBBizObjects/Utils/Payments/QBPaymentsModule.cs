// Stand-in for QuickBooks' payments module: calls into the payment identity manager are recorded; it answers nothing.
namespace QBBizObjects.Utils.Payments
{
    using StandIns;

    public partial class QBPaymentsModule
    {
        /// <summary>Calls a method of QuickBooks' payment identity manager: recorded; no answer (nothing is paid here).</summary>
        public object call_PaymentIdentityManagerMethod(string methodName, object[] args)
        {
            StandIn.Record("QuickBooks", "PaymentIdentityManager " + methodName + (args == null ? "" : " " + string.Join(" ", args)));
            return null;
        }
    }
}
