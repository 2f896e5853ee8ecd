/*
 * Registers the mileage tracking page as an MDI app-shell plugin and builds the URL it opens. Url
 * calls GetMileagePluginURL on every read, which appends the open company's realm id and file guid
 * as query parameters to a base URL. The base is the end-to-end host when the INI flag reads
 * exactly "1". Otherwise it is the configured TRACK_MILEAGE_PLUGIN_URL if that is non-empty, and
 * the hard-coded default if not.
 */
namespace QuickBooks.AppShell.Plugins.MileagePlugin
{
    using System;
    using BrowserCore.Interfaces;
    using ManagedConfigEngine;
    using ManagedCommon.Utils.Tracing;
    using QuickBooks.AppShell.Plugins.Common;


    [AppShellPlugin("MileagePlugin",
      "https://track-mileage.example/app/track-mileage-ui/trackmileage",

    "MDI", "QBDT_OII",
    WindowTitle = "Track vehicle mileage",
    Width = "1024",
    Height = "768",
    MinWidth = "1024",
    MinHeight = "768",
    BringMDIWindowToTop = "true",
    IsWindowResizable = "True",
    AuthRealmRequired = "True")]
    class MileagePlugin
    {
        /// <summary>
        /// Not cached, so each read picks up the realm and company file open at that moment.
        /// </summary>
        public string Url => GetMileagePluginURL();

        private string GetMileagePluginURL()
        {
            string baseUrl = "https://track-mileage.example/app/track-mileage-ui/trackmileage";
            // Both ids are fetched outside the try block, so an exception here propagates to the
            // reader of Url instead of falling back to the default.
            string realmId = CommonBizObjects.Instance.GetRealmId();
            string companyGuid = CommonBizObjects.Instance.GetCompanyFileGuid();
            // Values are concatenated as they are. For example, realm id 123 and guid abc give
            // "?realmId=123&guid=abc".
            string queryUrl = "?realmId=" + realmId + "&guid=" + companyGuid;
            try
            {
                string Present = string.Empty;

                ConfigHelper.GetValueFromINI("MileagePlugin", "E2EEnabled", out Present);

                // Only the exact string "1" selects the E2E host. A missing, empty or other value
                // falls through to the config lookup, and this branch returns at once, so the
                // configured URL is never consulted.
                if (!string.IsNullOrEmpty(Present) && Present.Equals("1"))
                {
                    baseUrl = "https://track-mileage-e2e.example/app/track-mileage-ui/trackmileage";
                    return baseUrl + queryUrl;

                }                
                string url = ConfigEngine.Instance.GetValue("TRACK_MILEAGE", "TRACK_MILEAGE_PLUGIN_URL");
                // A null or empty configured value keeps the default base URL.
                if (!string.IsNullOrEmpty(url))
                {
                    baseUrl = url;
                }
            }
            catch (Exception ex)
            {
                // Assigning baseUrl cannot throw, so after any exception from the INI or config
                // reads baseUrl is still the default, and the query string is still appended.
                TraceMessage.Error("TrackMileage::GetMileagePluginURL, some problem occured, will return default url!! Exception:" + ex.Message);
            }

            return baseUrl + queryUrl;
        }
    }
}
