using com.intuit.fenrivex.browser;
using com.intuit.iix.framework.databinding;
using com.intuit.QBBizObjects.BizIntrface.Payments;

namespace FenriVex.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "PaymentsCompanyInfo")]
    internal class CEFBrowserPluginCompanyInfo : QBBizObjects.BizInterOps.Payments.PaymentsCompanyInfo
    {
    }
}
