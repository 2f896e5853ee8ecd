// Stand-in for QuickBooks' identity manager wrapper: the signed-in user from [QIMWrapper] of the settings file.
namespace LeftNavigationPane.MyApplications.Model
{
    using StandIns;

    public partial class QIMWrapper
    {
        public static string GetUserAuthID()
        {
            return StandIn.Value("QIMWrapper", "UserAuthID");
        }
    }
}
