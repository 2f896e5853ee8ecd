// Stand-in for the host's ROAHelper (Intuit sign-in): the options of an identity (IUS) request, the user it is for.
namespace ROAHelper.Model
{
    public partial class IUSOptions
    {
        public IUSOptions(string userName, bool isPayments = false, string realmId = null)
        {
            UserName = userName;
            IsPayments = isPayments;
        }

        public string UserName { get; }
        public bool IsPayments { get; }
    }
}
