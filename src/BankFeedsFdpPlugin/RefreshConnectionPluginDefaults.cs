namespace QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin
{
    /// <summary>
    /// Same size, window type and auth as the add connection defaults; only Title and Url differ.
    /// </summary>
    public static class RefreshConnectionPluginDefaults
    {
        public const string Width = "800";
        public const string Height = "600";
        public const string Title = "Downloading Transactions";
        public const string WindowType = "Modal";
        public const string Auth = "QBDT_OII";
        public const string Url = "https://qbdt-olb-idx.example/qbdt-olb-idx-ui/refreshConnection";
    }
}
