namespace QuickBooks.AppShell.Plugins.OTPChallangePlugin
{
    /// <summary>
    /// What an OTP plugin tells OTPPluginsAttribAdapter about itself: its config key and its defaults.
    /// </summary>
    interface IOTPPluginAttribs
    {
        string getConfigKey();
        string getDefaultMFAHeight();
        string getDefaultMFAWidth();
        string getDefaultPreMFAHeight();
        string getDefaultPreMFAWidth();
        string getTitle();
        string getMinHeight();
        string getMinWidth();
        string getWindowType();
        string getRFAShowRFA();
        string getShowEducationPopup();
        string getPointOfNeedVal();
    }
}
