// Stand-in for the host's multi-entity library (MultiEntity.Managed): its configuration, from [ConfigHandler] of the
// settings file.
namespace MultiEntity.Managed.Configuration
{
    using StandIns;

    public static partial class ConfigHandler
    {
        public static int GetMinimumDocumentDownloadCount()
        {
            return StandIn.Number("ConfigHandler", "MinimumDocumentDownloadCount");
        }

        public static bool GetCheckForRealmReset()
        {
            return StandIn.Flag("ConfigHandler", "CheckForRealmReset");
        }
    }
}
