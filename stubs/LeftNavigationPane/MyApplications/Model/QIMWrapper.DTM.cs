// Stand-in for QuickBooks' identity manager wrapper: the signed-in user and company realm from [QIMWrapper].
namespace LeftNavigationPane.MyApplications.Model
{
    using StandIns;

    public partial class QIMWrapper
    {
        public static string GetSignedInUserName()
        {
            return StandIn.Value("QIMWrapper", "SignedInUserName");
        }

        public static string GetRealmId()
        {
            return StandIn.Value("QIMWrapper", "RealmId");
        }
    }
}
