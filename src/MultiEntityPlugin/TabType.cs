namespace QuickBooks.AppShell.Plugins.MultiEntityPlugin
{
    internal enum TabType
    {
        Relations,
        Transactions,
        Count
    }
}
