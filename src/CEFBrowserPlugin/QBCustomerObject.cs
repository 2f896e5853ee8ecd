/*
 * Tags the Payments QBCustomer type for CEFBrowserPlugin as QBCustomer and adds no members.
 */
using QuickBooks.AppShell.Plugins.Payments;

namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "QBCustomer")]
    class QBCustomerObject : QuickBooks.AppShell.Plugins.Payments.QBCustomer
    {}
}
