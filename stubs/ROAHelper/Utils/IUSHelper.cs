// Stand-in for the host's ROAHelper (Intuit sign-in): the identity service (IUS). Requests are recorded; the hydrated
// URL is built on [IUSHelper] HydrationURL of the settings file (none when that is not set); the signed-in user's
// ticket is [IUSHelper] Ticket.
namespace ROAHelper.Utils
{
    using System.Net;
    using ROAHelper.Model;
    using StandIns;

    public partial class IUSHelper
    {
        public static void RefreshWebSessionSync(IUSOptions options)
        {
            StandIn.Record("IUSHelper", "RefreshWebSessionSync " + options.UserName + (options.IsPayments ? " payments" : string.Empty));
        }

        public static string GetHydrationURLWithUnscopedTicket(IUSOptions options, string url, string realmId = null)
        {
            StandIn.Record("IUSHelper", "GetHydrationURLWithUnscopedTicket " + options.UserName + " " + realmId + " " + url);
            return HydrationV2.Core.Hydrate(StandIn.Value("IUSHelper", "HydrationURL"), options.UserName, realmId, url);
        }

        /// <summary>The OAuth2 header of the user; null when the user is not signed in (no user or no ticket).</summary>
        public static WebHeaderCollection GetOAuth2Header(IUSOptions options)
        {
            string ticket = StandIn.Value("IUSHelper", "Ticket");
            if (string.IsNullOrEmpty(options?.UserName) || ticket.Length == 0)
            {
                return null;
            }
            return new WebHeaderCollection { { HttpRequestHeader.Authorization, "Bearer " + ticket } };
        }
    }
}
