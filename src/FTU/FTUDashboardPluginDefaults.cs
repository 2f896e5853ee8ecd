/*
 * Defaults for a modal dashboard window: 992 by 700, shrinking to 600 by 500, not resizable, with
 * a hidden title bar and auth "None". All values, including booleans, are strings.
 */
using System.Dynamic;
using Newtonsoft.Json;


namespace QuickBooks.AppShell.Plugins.FTU
{
    public static class FTUDashboardPluginDefaults
    {
        public const string Width = "992";
        public const string Height = "700";
        public const string Title = "Quickbooks New Features Dashboard";
        public const string WindowType = "MODAL";
        public const string Auth = "None";
        public const string MinHeight = "500";
        public const string MinWidth = "600";
        public const string IsWindowResizable = "false";
        public const string PluginId = "FTUDashboardPlugin";
        public const string HideModalTitleBar = "true";
    }
}
