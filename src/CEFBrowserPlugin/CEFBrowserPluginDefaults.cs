/*
 * Default settings for the general browser plugin, every one a string constant, with two null. The
 * window is an 1200 by 900 MDI window that can shrink to 300 by 300 and can be resized. Flags use
 * two spellings: "True"/"False" for some and "1"/"0" for others. BootstrapJS carries a script that
 * supplies ActiveX-style object creation to pages.
 */
namespace QuickBooks.AppShell.Plugins.CEFBrowserPlugin
{
    public static class CEFBrowserPluginDefaults
    {
        public const string PluginId = "CEFBrowserPlugin";
        public const string URL = "https://www.products.example/";
        public const string WindowType = "MDI";
        public const string Auth = "none";
        public const string WindowTitle = "QB Browser";
        public const string Width = "1200";
        public const string Height = "900";
        public const string MinWidth = "300";
        public const string MinHeight = "300";
        /// <summary>
        /// Boolean flags in this class are written "True"/"False" or "1"/"0" per key, and the
        /// spelling must match what the reader of each key parses.
        /// </summary>
        public const string BringMDIWindowToTop = "False";
        public const string IsWindowResizable = "True";
        public const string CalloutControlId = "14352";
        public const string HapId = "HAP_NO_HAP_ID";
        public const string EnableFileDownload = "True";
        public const string TitleChangeSupported = "1";
        public const string ShowStatusBar = "1";
        public const string SSLCertSupported = "1";
        public const string ShowAddressBar = "1";
        public const string ShowNavigationBar = "1";
        public const string EnableBrowserExperience = "True";
        public const string ShowProgressBar = "1";
        public const string DownloadAnimationSupported = "1";
        public const string UniqueUrlSupported = "0";
        public const string HideModalTitleBar = "false";
        /// <summary>
        /// The script defines class ActiveXObject, whose Create(name) maps each listed ProgID to a
        /// global object and returns null for any other name. The constructor's name argument is
        /// unused by Create, and both terminal download ProgIDs map to the same object. Those
        /// globals are looked up only when Create runs, but ActiveXWindowExternal is read as soon
        /// as the script runs. It must therefore already exist, or the final var line throws a
        /// ReferenceError.
        /// </summary>
        public const string BootstrapJS = "class ActiveXObject {\r\n\t\t                                        constructor(name) {\r\n\t\t                                        this.name = name;// no use for this arguement\r\n\t\t                                        }\r\n\r\n\t\t                                        Create(nativeObj) {\r\n                                        \t\t\tswitch (nativeObj) {\r\n                                        \t\t\t\tcase 'QBPrefs.Preferences':\r\n                                        \t\t\t\t\treturn ActiveXPrefsBizObject;\r\n                                                        case 'QBPrefs.PreferencesV2':\r\n                                        \t\t\t\t\treturn ActiveXPrefsBizObjectV2;\r\n                                        \t\t\t\tcase 'QBPrefs.AppParameters':\r\n                                        \t\t\t\t\treturn ActiveXAppParametersBizObject;\r\n                                        \t\t\t\tcase 'NAAuthTool.AuthInfo':\r\n                                        \t\t\t\t\treturn ActiveXNAuthBizObject;\r\n                                        \t\t\t\tcase 'QBXMLRP2.RequestProcessor':\r\n                                        \t\t\t\t\treturn ActiveXQBSDKBizObject;\r\n                                        \t\t\t\tcase 'TerminalDownloadToolCtrl.TerminalDownloadToolCtrl':\r\n                                        \t\t\t\t\treturn ActiveXTDTBizObject;\r\n                                        \t\t\t\tcase 'TerminalDownloadTool.TerminalDownloadTool':\r\n                                        \t\t\t\t\treturn ActiveXTDTBizObject;\r\n                                        \t\t\t\tcase 'MerchantCard2.CCTransaction':\r\n                                        \t\t\t\t\treturn ActiveXCCTransaction;\r\n                                        \t\t\t\tdefault:\r\n                                        \t\t\t\t\treturn null;\r\n                                        \t\t\t\t}\r\n\r\n\t\t                                        }\r\n                                                \r\n\t                                    }\r\n                                        // In html file we call like window.external. hence renaming it\r\n                                        var external = ActiveXWindowExternal;";
        /// <summary>
        /// Null constants; PostData and CustomBrowserName have no default text.
        /// </summary>
        public const string PostData = null;
        public const string ShowCustomBrowser = "false";
        public const string CustomBrowserName = null;
        public const string WorkflowRequirelocalFileAccess = "false";
        public const string Center = "";
        public const string XOffset = "";
        public const string YOffset = "";
        public const string BrowserSize = "";
    }
}
