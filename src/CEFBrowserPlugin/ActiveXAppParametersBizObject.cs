/*
 * Subclass of the Payments QBPreference type that adds nothing, tagged for CEFBrowserPlugin as
 * ActiveXAppParametersBizObject.
 */
using QBBizObjects.BizInterOps;

namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "ActiveXAppParametersBizObject")]
    internal class ActiveXAppParametersBizObject : QBBizObjects.BizInterOps.Payments.QBPreference
    {
        public ActiveXAppParametersBizObject() : base()
        {
        }
    }
}
