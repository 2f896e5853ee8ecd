/*
 * Window settings for the status-connection page, all as strings: a modal 1000 by 800 window that
 * may shrink to 100 by 100, plus its auth mode and address.
 */
namespace QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin
{
    public static class StatusConnectionPluginDefaults
    {
        public const string Width = "1000";
        public const string Height = "800";
        public const string MinWidth = "100";
        public const string MinHeight = "100";
        public const string Title = "";
        public const string WindowType = "Modal";
        public const string Auth = "QBDT_OII";
        public const string Url = "https://qbdt-olb-idx.example/qbdt-olb-idx-ui/statusConnection";
    }
}
