namespace QuickBooks.AppShell.Plugins.OTPChallangePlugin
    {
    public static class Defaults
        {
        // This value controls the default width of the window that will be opened.
        public const string WIDTH = "750";

        // This value controls the default height of the window that will be opened.
        public const string HEIGHT = "580";

        //This value controls the default title of the window that will be opened.
        public const string TITLE = "QBDT MFA Demand StepUp Tester";

        //This value controls the default URL of the window that will be opened.
        public const string URL = "https://download.example/OIIMFA/PrintCookiesAndTakeAction.html";
        }

    public static class PluginDefaults
        {
        // This value controls the default width of the window that will be opened.
        public const string WIDTH = "750";

        // This value controls the default height of the window that will be opened.
        public const string HEIGHT = "580";
        }
    }
