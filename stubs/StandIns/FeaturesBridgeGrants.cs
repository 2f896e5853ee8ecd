// Stand-in support for the host: what only a test may grant in FeaturesBridge.DLL's stand-in (an offering grant). The
// settings file cannot: without these calls FeaturesBridge refuses. Not a host class.
namespace StandIns
{
    using System.Runtime.InteropServices;

    public static class FeaturesBridgeGrants
    {
        /// <summary>CreateGrantforOffering creates a grant of this offering (once; then it exists).</summary>
        public static void GrantOfferingForTest(string offeringId)
        {
            StandInGrant("offering:" + offeringId);
        }

        /// <summary>Takes back every grant (and the grants created from them).</summary>
        public static void RevokeAllForTest()
        {
            StandInRevokeGrants();
        }

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        private static extern void StandInGrant(string name);

        [DllImport("FeaturesBridge.DLL", CallingConvention = CallingConvention.Cdecl)]
        private static extern void StandInRevokeGrants();
    }
}
