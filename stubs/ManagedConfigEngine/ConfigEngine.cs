// Stand-in for QuickBooks' configuration engine: DCE values from [DCE:section] of the settings file.
namespace ManagedConfigEngine
{
    using StandIns;

    public partial class ConfigEngine
    {
        public static ConfigEngine Instance { get; } = new ConfigEngine();

        public string GetValue(string section, string key)
        {
            return StandIn.Value("DCE:" + section, key);
        }
    }
}
