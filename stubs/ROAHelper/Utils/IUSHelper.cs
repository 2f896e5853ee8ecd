// Stand-in for the host's ROAHelper (Intuit sign-in): the identity service (IUS). Requests are recorded; the hydrated
// URL is built on [IUSHelper] HydrationURL of the settings file (none when that is not set).
namespace ROAHelper.Utils
{
    using ROAHelper.Model;
    using StandIns;

    public partial class IUSHelper
    {
        public static void RefreshWebSessionSync(IUSOptions options)
        {
            StandIn.Record("IUSHelper", "RefreshWebSessionSync " + options.UserName + (options.IsPayments ? " payments" : string.Empty));
        }

        public static string GetHydrationURLWithUnscopedTicket(IUSOptions options, string url, string realmId)
        {
            StandIn.Record("IUSHelper", "GetHydrationURLWithUnscopedTicket " + options.UserName + " " + realmId + " " + url);
            return HydrationV2.Core.Hydrate(StandIn.Value("IUSHelper", "HydrationURL"), options.UserName, realmId, url);
        }
    }
}
