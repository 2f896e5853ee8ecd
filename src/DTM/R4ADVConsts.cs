
/*
 * A base key and URL key for one plugin's settings, plus defaults for a 1200 by 800 resizable
 * modal window and its title.
 */
namespace QuickBooks.AppShell.Plugins.DTM
{
    public static class R4ADVConsts
    {
        public const string DCEBaseKey = "R4Adv";
        public const string DCEURLKey = "URL";
    }

    public static class R4advDefaults
    {
        public const string MINWIDTH = "1200";
        public const string MINHEIGHT = "800";
        public const string ISWINDOWRESIZEABLE = "true";
        public const string TITLE = "Explore QuickBooks Online Advanced";
        public const string WINDOWTYPE = "MODAL";


    }
}
