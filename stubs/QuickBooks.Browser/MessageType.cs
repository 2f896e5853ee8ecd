// Stand-in for the AppShell host: the kinds of message the browser manager sends to QuickBooks.
namespace QuickBooks.Browser
{
    public enum MessageType
    {
        EVENT_ONDEMAND_LOGINANDHYDRATE,
    }
}
