// Stand-in for QuickBooks' ROA helper: the options of an Intuit identity (IUS) request.
namespace ROAHelper.Model
{
    public partial class IUSOptions
    {
        public IUSOptions(string userId, bool isPayments = false, string realmId = null)
        {
            UserId = userId;
        }

        public string UserId { get; }
    }
}
