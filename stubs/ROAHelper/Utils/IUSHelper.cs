// Stand-in for the host's IUS (Intuit identity) client: the signed-in user's ticket is [IUSHelper] Ticket of the
// settings file; getting a hydration (unscoped ticket) URL reaches IUS, so it is recorded.
namespace ROAHelper.Utils
{
    using System;
    using System.Net;
    using ROAHelper.Model;
    using StandIns;

    public partial class IUSHelper
    {
        /// <summary>The OAuth2 header of the user; null when the user is not signed in (no user or no ticket).</summary>
        public static WebHeaderCollection GetOAuth2Header(IUSOptions options)
        {
            string ticket = StandIn.Value("IUSHelper", "Ticket");
            if (string.IsNullOrEmpty(options?.UserId) || ticket.Length == 0)
            {
                return null;
            }
            return new WebHeaderCollection { { HttpRequestHeader.Authorization, "Bearer " + ticket } };
        }

        /// <summary>The URL that signs the browser in and then opens url: [IUSHelper] HydrationURL with the ticket,
        /// the target and the realm as parameters.</summary>
        public static string GetHydrationURLWithUnscopedTicket(IUSOptions options, string url, string realmId = null)
        {
            StandIn.Record("IUS", "GetHydrationURLWithUnscopedTicket " + options?.UserId + (realmId == null ? "" : " realm " + realmId));
            string hydration = StandIn.Value("IUSHelper", "HydrationURL") + "?ticket=" + Uri.EscapeDataString(StandIn.Value("IUSHelper", "Ticket")) +
                "&redirectUrl=" + Uri.EscapeDataString(url);
            return realmId == null ? hydration : hydration + "&realmId=" + Uri.EscapeDataString(realmId);
        }
    }
}
