// Stand-in for the host's IUS (Intuit identity) client: the signed-in user's ticket is [IUSHelper] Ticket of the
// settings file.
namespace ROAHelper.Utils
{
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
    }
}
