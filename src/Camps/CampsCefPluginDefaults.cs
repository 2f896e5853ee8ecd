/*
 * Window settings for one page: a 750 by 580 MDI window with no auth, its title and address, all
 * as strings.
 */
namespace QuickBooks.AppShell.Plugins.Camps
{
    public static class CampsCefPluginDefaults
    {
        public const string Width = "750";
        public const string Height = "580";
        public const string Title = "Your QuickBooks Account";
        public const string WindowType = "MDI";
        public const string Auth = "none";
        public const string Url = "https://camps.example";
    }


}
