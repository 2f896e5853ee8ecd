using com.intuit.iix.framework.databinding;
using com.intuit.fenrivex.browser;
using com.intuit.QBBizObjects.BizIntrface.Payments;

namespace FenriVex.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "AuthenticateFromQBDT")]
    internal class CEFBrowserPluginAuthenticateFromQBDT : QBBizObjects.BizInterOps.Payments.AuthenticateFromQBDT
    {        
    }
}
