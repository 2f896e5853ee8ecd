using com.intuit.iix.framework.databinding;
using com.intuit.fenrivex.browser;
using com.intuit.QBBizObjects.BizIntrface.Payments;
using FenriVex.AppShell.Plugins.Payments;

namespace FenriVex.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "QBCustomer")]
    class QBCustomerObject : FenriVex.AppShell.Plugins.Payments.QBCustomer
    {}
}
