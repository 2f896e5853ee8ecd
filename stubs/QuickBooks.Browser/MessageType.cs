// Stand-in for the AppShell host: the kinds of message the browser manager sends for hydration and login.
namespace QuickBooks.Browser
{
    public enum MessageType
    {
        REQUEST_AUTHTOKEN,
        EVENT_ONDEMAND_LOGINANDHYDRATE,
        ON_DEMAND,
        ON_DEMAND_BASIC,
        QBDT_OID_V1_HYDRATION
    }
}
