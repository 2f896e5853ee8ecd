
/*
 * Subclass of the Payments CurrentTransaction type, tagged for CEFBrowserPlugin as
 * ActiveXCCTransaction, with no added members.
 */
namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    [AppShellJSObject("CEFBrowserPlugin", "ActiveXCCTransaction")]
    internal class CurrentTransaction: QBBizObjects.BizInterOps.Payments.CurrentTransaction
    {
        public CurrentTransaction() : base()
        {
        }
    }
}
