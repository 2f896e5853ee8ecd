/*
 * Tags the Payments QBLineItem type for CEFBrowserPlugin as QBLineItem and adds no members.
 */
using QBBizObjects.BizInterOps.Payments;
using QuickBooks.AppShell.Plugins.Payments;

namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "QBLineItem")]
    class QBLineItemObject : QuickBooks.AppShell.Plugins.Payments.QBLineItem
    {
    }
}
