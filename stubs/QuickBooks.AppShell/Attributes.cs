// Stand-in for the AppShell host: the attributes by which it finds the plug-ins.
namespace QuickBooks.AppShell
{
    using System;

    /// <summary>A window the AppShell opens by id. Each named property is a window setting; the class's own public
    /// properties of the same name override it.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public partial class AppShellPluginAttribute : Attribute
    {
        public AppShellPluginAttribute(string pluginId, string EntryUri, string HostType, string Auth)
        {
            this.PluginId = pluginId;
            this.EntryUri = EntryUri;
            this.HostType = HostType;
            this.Auth = Auth;
        }

        public string PluginId { get; }
        public string EntryUri { get; }
        public string HostType { get; }
        public string Auth { get; }

        public string WindowTitle { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
        public string MinWidth { get; set; }
        public string MinHeight { get; set; }
        public string BringMDIWindowToTop { get; set; }
        public string IsWindowResizable { get; set; }
        public string AuthRealmRequired { get; set; }
        public string HapId { get; set; }
        public string CalloutControlId { get; set; }
        public string EnableFileDownload { get; set; }
        public string WindowEnableMaximizeButton { get; set; }
        public string PreRoaUrl { get; set; }
        public string RFAPreRoaUrl { get; set; }
        public string RFAShowEducationPopUp { get; set; }
        public string RFAShowRFA { get; set; }
        public string RFAOfferingRoles { get; set; }
        public string RFABusinessRoles { get; set; }
        public string RFAUrl { get; set; }
        public string RFAPointOfNeed { get; set; }
        public string Hydrator { get; set; }
        public string AuthMMACARoleCheckRequired { get; set; }
        public string TitleChangeSupported { get; set; }
        public string ShowAddressBar { get; set; }
        public string ShowNavigationBar { get; set; }
        public string ShowStatusBar { get; set; }
        public string ShowProgressBar { get; set; }
        public string EnableBrowserExperience { get; set; }
        public string BootstrapJS { get; set; }
        public string SSLCertSupported { get; set; }
        public string DownloadAnimationSupported { get; set; }
        public string UniqueUrlSupported { get; set; }
        public string HideModalTitleBar { get; set; }
        public string PostData { get; set; }
        public string ShowCustomBrowser { get; set; }
        public string CustomBrowserName { get; set; }
        public string WorkflowRequirelocalFileAccess { get; set; }
        public string Center { get; set; }
        public string XOffset { get; set; }
        public string YOffset { get; set; }
        public string BrowserSize { get; set; }
    }

    /// <summary>The IBrowserCallback class that gets the browser events of a plug-in's window.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AppShellCallbackAttribute : Attribute
    {
        public AppShellCallbackAttribute(string pluginId)
        {
            this.PluginId = pluginId;
        }

        public string PluginId { get; }
    }

    /// <summary>An object whose public methods the page of a plug-in's window calls from JavaScript by Name.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class AppShellJSObjectAttribute : Attribute
    {
        public AppShellJSObjectAttribute(string name)
        {
            this.Name = name;
        }

        public AppShellJSObjectAttribute(string pluginId, string name)
        {
            this.PluginId = pluginId;
            this.Name = name;
        }

        public string Name { get; }
        public string PluginId { get; set; }
    }
}
