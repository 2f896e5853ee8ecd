/*
 * Window settings for a help-menu page: a 1500 by 720 MDI window with no auth, hydration on, plus
 * its title and address.
 */
namespace QuickBooks.AppShell.Plugins.CampsHelpMenu
{
    public static class CampsHelpMenuPluginDefaults
    {
        public const string Width = "1500";
        public const string Height = "720";
        public const string Title = "Your QuickBooks Account";
        public const string WindowType = "MDI";
        public const string Auth = "none";
        public const string Hydration = "true";
        public const string Url = "https://camps.example/app/selfservice/index.html";
    }


}
