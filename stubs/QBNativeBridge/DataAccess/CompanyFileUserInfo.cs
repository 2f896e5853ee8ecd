// Stand-in for QuickBooks' native bridge data-access object CompanyFileUserInfo: a base of JS objects; src/ calls none of its members.
namespace QBNativeBridge.DataAccess
{
    public partial class CompanyFileUserInfo
    {
    }
}
