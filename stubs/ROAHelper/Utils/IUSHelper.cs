// Stand-in for QuickBooks' ROA helper: Intuit identity (IUS) sign-in from [IUSHelper] of the settings file.
namespace ROAHelper.Utils
{
    using System.Net;
    using ROAHelper.Model;
    using StandIns;

    public partial class IUSHelper
    {
        /// <summary>The OAuth2 header of a signed-in user ([IUSHelper] OAuth2Token.&lt;user id&gt;); null when not signed in.</summary>
        public static WebHeaderCollection GetOAuth2Header(IUSOptions options)
        {
            string token = StandIn.Value("IUSHelper", "OAuth2Token." + options.UserId);
            if (token.Length == 0)
            {
                return null;
            }
            var header = new WebHeaderCollection();
            header[HttpRequestHeader.Authorization] = "Bearer " + token;
            return header;
        }
    }
}
