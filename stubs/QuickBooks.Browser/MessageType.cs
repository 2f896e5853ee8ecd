// Stand-in for the AppShell host: the kinds of message one browser window sends the others (QBBrowser.doQBDTODHydration).
// An enum cannot be split over files: it holds every kind that src/ names.
namespace QuickBooks.Browser
{
    public enum MessageType
    {
        ON_DEMAND,
        ON_DEMAND_BASIC,
        QBDT_OID_V1_HYDRATION,
        PLUGIN_MESSAGE,
        REFRESH_MDI,
        REQUEST_AUTHTOKEN,
        EVENT_ONDEMAND_LOGINANDHYDRATE
    }
}
