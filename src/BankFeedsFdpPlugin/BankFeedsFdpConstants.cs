/*
 * Names four widget kinds, numbered 0 to 3 by declaration order, and a status value of zero for
 * success.
 */
namespace QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin
{
    public enum FdpWidgetType
    {
         AddConnection,
         RefreshConnection,
         ManageConnection,
         StatusConnection
    }

    public static class BankFeedsFdpConstants
    {
        public const int statusSuccess = 0;
    }
}
