// Stand-in for the host's IPPLogin: hydration through the IAM OAuth2 ticket. The request is recorded; the hydrated URL is
// built on [Hydration] IAMOAuth2URL of the settings file (none when that is not set).
namespace IPPLogin.Utils.Hydration
{
    using StandIns;

    public partial class Hydration
    {
        public static string GetHydrationURLFromIAMOAuth2(string url)
        {
            StandIn.Record("Hydration", "GetHydrationURLFromIAMOAuth2 " + url);
            return ROAHelper.Utils.HydrationV2.Core.Hydrate(StandIn.Value("Hydration", "IAMOAuth2URL"), null, null, url);
        }
    }
}
