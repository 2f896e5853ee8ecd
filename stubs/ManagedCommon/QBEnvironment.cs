// Stand-in for QuickBooks' managed environment: the base URLs of the current environment from [Environment].
namespace ManagedCommon.QBEnvironment
{
    using StandIns;

    public partial class QBEnvironment
    {
        public static QBEnvironment CreateQBEnvironment()
        {
            return new QBEnvironment();
        }

        /// <summary>The base URL named key in this environment: [Environment] key.</summary>
        public string ReadBaseURLForKey(string key)
        {
            return StandIn.Value("Environment", key);
        }
    }
}
