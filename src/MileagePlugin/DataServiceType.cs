namespace QuickBooks.AppShell.Plugins.MileagePlugin
{
    /// <summary>The list whose data GetUserDataForMileage returns (passed to it as int).</summary>
    enum DataServiceType
    {
        mileageDSTypeCustomer
    }
}
