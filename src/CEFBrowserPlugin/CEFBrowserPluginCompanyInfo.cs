
/*
 * Tags the Payments PaymentsCompanyInfo type for CEFBrowserPlugin unchanged and adds no members.
 */
namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "PaymentsCompanyInfo")]
    internal class CEFBrowserPluginCompanyInfo : QBBizObjects.BizInterOps.Payments.PaymentsCompanyInfo
    {
    }
}
