using com.intuit.QBBizObjects.BizIntrface.Payments;
using com.intuit.iix.framework.databinding;
using com.intuit.fenrivex.browser;

namespace FenriVex.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "ActiveXCCTransaction")]
    internal class CurrentTransaction: QBBizObjects.BizInterOps.Payments.CurrentTransaction
    {
        public CurrentTransaction() : base()
        {
        }
    }
}
