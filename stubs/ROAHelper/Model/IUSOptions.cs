// Stand-in for the host's IUS (Intuit identity) client: the options of a call, for one user.
namespace ROAHelper.Model
{
    public partial class IUSOptions
    {
        public IUSOptions(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; }
    }
}
