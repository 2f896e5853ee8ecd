// Stand-in for the host's QuickBooks identity manager (QIM): the signed-in user and company realm from [QIMWrapper].
namespace LeftNavigationPane.MyApplications.Model
{
    using StandIns;

    public static partial class QIMWrapper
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
