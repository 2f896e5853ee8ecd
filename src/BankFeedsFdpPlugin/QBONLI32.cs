/*
 * Wraps one native export. Its bool result is marshaled as a four-byte Win32 BOOL.
 */
using System.Runtime.InteropServices;

namespace QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin
{
    public class QBONLI32 : object
    {
        [DllImport("QBONLI32.DLL")]
        public static extern bool IsAcquireTransactionCompleted();
    }


}
