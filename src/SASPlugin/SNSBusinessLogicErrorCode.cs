namespace QuickBooks.AppShell.Plugins.SASPlugin
{
    public enum SNSBusinessLogicErrorCode
    {
        SNSNativeMethodError = 100,
        SNSCreateGrantError = 101,
        GetPersonasOfRealmError = 102,
        FileCreationError = 103
    }
}
