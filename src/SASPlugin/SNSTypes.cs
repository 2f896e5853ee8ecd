namespace QuickBooks.AppShell.Plugins.SASPlugin
{
    /// <summary>The name list whose data SNSGetUserData returns (passed to it as int).</summary>
    enum SNSNameType
    {
        SAS_VENDOR,
        SAS_JOBS
    }

    /// <summary>The account kind whose data SNSGetAccountsData returns (passed to it as int).</summary>
    enum SNSAccountType
    {
        SAS_BANK,
        SAS_CC,
        SAS_EXPENSE
    }

    /// <summary>A receipt-capture feature whose use QuickBooks keeps in the company file (the page passes its number).</summary>
    enum SNSFeatures
    {
    }

    /// <summary>QuickBooks' answer to CreateGrantforOffering; any other value is a refusal.</summary>
    enum OfferingGrantIDStatus
    {
        Created = 1,
        Exists = 2
    }
}
