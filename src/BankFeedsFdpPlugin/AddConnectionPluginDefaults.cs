/*
 * Window settings for the add-connection page, all stored as strings: a modal 800 by 600 window,
 * its title, auth mode and start address.
 */
namespace QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin
{
    public static class AddConnectionPluginDefaults
    {
        public const string Width = "800";
        public const string Height = "600";
        public const string Title = "Bank Feed Setup";
        public const string WindowType = "Modal";
        public const string Auth = "QBDT_OII";
        public const string Url = "https://qbdt-olb-idx.example/qbdt-olb-idx-ui/addConnection";
    }
}
