// Stand-in for QuickBooks' environment settings: base URLs from [Environment] of the settings file.
namespace ManagedCommon.QBEnvironment
{
    using StandIns;

    public partial class QBEnvironment
    {
        public static QBEnvironment CreateQBEnvironment()
        {
            return new QBEnvironment();
        }

        /// <summary>The base URL of a service key (e.g. DTM_PLUGIN): [Environment] key.</summary>
        public string ReadBaseURLForKey(string key)
        {
            return StandIn.Value("Environment", key);
        }
    }
}
