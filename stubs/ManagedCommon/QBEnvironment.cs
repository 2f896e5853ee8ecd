// Stand-in for QuickBooks' environment (production, E2E, ...): base URLs from [Environment] of the settings file.
namespace ManagedCommon.QBEnvironment
{
    using StandIns;

    public partial class QBEnvironment
    {
        public static QBEnvironment CreateQBEnvironment()
        {
            return new QBEnvironment();
        }

        /// <summary>The environment's base URL for a key: [Environment] key ("" when none).</summary>
        public string ReadBaseURLForKey(string key)
        {
            return StandIn.Value("Environment", key);
        }
    }
}
