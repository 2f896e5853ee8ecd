// Stand-in for the host's ROA helper: V2 (domain based) hydration of a URL through the identity service.
namespace ROAHelper.Utils.HydrationV2
{
    using System;
    using StandIns;

    public partial class Core
    {
        /// <summary>Asks the identity service for a hydrated URL (recorded): the service is [HydrationV2] URL, which
        /// gets the user, realm and target URL; fails without a service, user or realm.</summary>
        public static HydV2Result GetHydratedURLV2Only(string userId, string realmId, string url)
        {
            StandIn.Record("QuickBooks", "GetHydratedURLV2Only " + userId + " " + realmId + " " + url);
            string service = StandIn.Value("HydrationV2", "URL");
            if (service.Length == 0 || string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(realmId))
            {
                return new HydV2Result(string.Empty, true);
            }
            return new HydV2Result(service + "?userId=" + Uri.EscapeDataString(userId) + "&realmId=" + Uri.EscapeDataString(realmId) +
                "&target=" + Uri.EscapeDataString(url), false);
        }
    }
}
