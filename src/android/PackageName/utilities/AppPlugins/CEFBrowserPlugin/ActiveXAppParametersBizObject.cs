using com.intuit.QBBizObjects.BizIntrface.Payments;
using com.intuit.fenrivex.browser;
using com.intuit.iix.framework.databinding;
using QBBizObjects.BizInterOps;

namespace FenriVex.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "ActiveXAppParametersBizObject")]
    internal class ActiveXAppParametersBizObject : QBBizObjects.BizInterOps.Payments.QBPreference
    {
        public ActiveXAppParametersBizObject() : base()
        {
        }
    }
}
