
/*
 * Tags the Payments AuthenticateFromQBDT type for CEFBrowserPlugin under the same name and adds no
 * members.
 */
namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "AuthenticateFromQBDT")]
    internal class CEFBrowserPluginAuthenticateFromQBDT : QBBizObjects.BizInterOps.Payments.AuthenticateFromQBDT
    {        
    }
}
