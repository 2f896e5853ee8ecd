// Stand-in for the host's ROAHelper (Intuit sign-in): domain hydration (V2). The request is recorded; the hydrated URL
// is built on [HydrationV2] URL of the settings file, and hydration fails when that is not set.
namespace ROAHelper.Utils.HydrationV2
{
    using System;
    using System.Text;
    using ROAHelper.Model;
    using StandIns;

    public partial class Core
    {
        public static HydV2Result GetHydratedURLV2Only(string userId, string realmId, string url)
        {
            StandIn.Record("HydrationV2", "GetHydratedURLV2Only " + userId + " " + realmId + " " + url);
            return new HydV2Result(Hydrate(StandIn.Value("HydrationV2", "URL"), userId, realmId, url));
        }

        /// <summary>The URL a hydration service hands back: its own URL carrying the user and the realm (when given) and
        /// the target.</summary>
        internal static string Hydrate(string service, string userId, string realmId, string url)
        {
            if (string.IsNullOrEmpty(service))
            {
                return string.Empty;
            }
            var hydrated = new StringBuilder(service).Append(service.Contains("?") ? "&" : "?");
            if (!string.IsNullOrEmpty(userId))
            {
                hydrated.Append("userId=").Append(Uri.EscapeDataString(userId)).Append("&");
            }
            if (!string.IsNullOrEmpty(realmId))
            {
                hydrated.Append("realmId=").Append(Uri.EscapeDataString(realmId)).Append("&");
            }
            return hydrated.Append("url=").Append(Uri.EscapeDataString(url ?? string.Empty)).ToString();
        }
    }
}
