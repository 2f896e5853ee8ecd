/*
 * An empty subclass of NAuthBizLogic, tagged by AppShellJSObject with plugin and object names.
 */
using ManagedCommon.Utils.Tracing;
using QBBizObjects.Utils;
using ManagedCommon.Utils;
using QBBizObjects.BizInterOps;

namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "ActiveXNAuthBizObject")]
    public class ActiveXNAuthBizObject : NAuthBizLogic
    {
    }
}
