/*
 * String constants for one plugin: setting key names under a single base key, a cloud endpoint
 * key, and a second class of default values. The flag is held as the text "false" rather than a
 * bool.
 */
namespace QuickBooks.AppShell.Plugins.BOIPlugin
{
    public static class BOIConsts
    {
        public const string DCEBaseKey = "BOIReporting";
        public const string DCEURLKey = "URL";
        public const string DCEHAPIDKey = "hap_id";
        public const string BOI_CLOUD_SERVICE_ENDPOINT = "QBDT_BOI_ENDPOINT";
    }
    public static class BOIDefaults
    {
        public const string HAP_ID = "";
        public const string BOIPLUGIN_URL = "https://qbdt-boi.example/qbo-company-ui/boirc";
        public const string IsPreROAV3Enabled = "false";
    }
}
