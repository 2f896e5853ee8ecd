// Stand-in for the host's ROA helper: the result of a V2 hydration.
namespace ROAHelper.Utils.HydrationV2
{
    public partial class HydV2Result
    {
        public string authUrl;
        private readonly bool failed;

        public HydV2Result(string authUrl, bool failed)
        {
            this.authUrl = authUrl;
            this.failed = failed;
        }

        public bool hasFailed()
        {
            return failed;
        }
    }
}
