using com.intuit.iix.framework.databinding;
using com.intuit.fenrivex.browser;
using QBBizObjects.BizInterOps.Payments;
using FenriVex.AppShell.Plugins.Payments;

namespace FenriVex.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "QBLineItem")]
    class QBLineItemObject : FenriVex.AppShell.Plugins.Payments.QBLineItem
    {
    }
}
