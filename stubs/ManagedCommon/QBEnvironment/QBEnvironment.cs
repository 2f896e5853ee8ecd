// Stand-in for QuickBooks' environment (the cloud service endpoints): base URLs from [Environment] of the settings file.
namespace ManagedCommon.QBEnvironment
{
    using StandIns;

    public partial class QBEnvironment
    {
        public static QBEnvironment CreateQBEnvironment()
        {
            return new QBEnvironment();
        }

        public string ReadBaseURLForKey(string key)
        {
            return StandIn.Value("Environment", key);
        }
    }
}
