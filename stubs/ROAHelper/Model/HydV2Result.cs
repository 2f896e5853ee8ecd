// Stand-in for the host's ROAHelper (Intuit sign-in): the answer of a domain hydration (HydrationV2.Core).
namespace ROAHelper.Model
{
    public partial class HydV2Result
    {
        public HydV2Result(string authUrl)
        {
            this.authUrl = authUrl;
        }

        /// <summary>The hydrated URL; empty when hydration failed.</summary>
        public string authUrl;

        public bool hasFailed()
        {
            return string.IsNullOrEmpty(authUrl);
        }

        public override string ToString()
        {
            return hasFailed() ? "HydV2Result: failed" : "HydV2Result: " + authUrl;
        }
    }
}
