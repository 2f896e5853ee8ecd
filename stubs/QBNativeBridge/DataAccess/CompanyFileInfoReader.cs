// Stand-in for QuickBooks' native bridge: the company-file reader that JS objects derive from (no member is called).
namespace QBNativeBridge.DataAccess
{
    public partial class CompanyFileInfoReader
    {
    }
}
