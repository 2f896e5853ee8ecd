/*
 * Browser callback for the "DTM" app shell plugin. It records the browser instance id handed over
 * when a context is created, counts completed page loads, and on close decides whether to send the
 * close-company command. The download, navigation and configuration hooks return false or null, or
 * do nothing. The page-load count is shared state: both the load-error trace and the closing
 * telemetry event read it, so it covers every load since this callback object was created.
 */
using System.Dynamic;
using System;
using BrowserCore.Interfaces;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using QuickBooks.AppShell.Plugins.Common;

namespace QuickBooks.AppShell.Plugins.DTM
{
    [AppShellCallback("DTM")]
    class DTMPluginCallback : IBrowserCallback
    {
        /// <summary>
        /// Incremented on each onPageLoaded call and never reset, so after three loads the remarks
        /// read pageLoadCount=3.
        /// </summary>
        int pageLoadCount = 0;
        /// <summary>
        /// Static, so the id last set through any instance is visible to every instance; it stays
        /// empty until onBrowserContextCreated runs.
        /// </summary>
        public static string browserInstanceId = string.Empty;
        const string pageLoadCountKey = "pageLoadCount";
        public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
            // The out value is always null and the method always returns false, whatever item is
            // offered.
            browserDownload = null;
            return false;
        }
         
        public void onBrowserContextCreated(String bIId)
        {
            browserInstanceId = bIId;
        }

        public void onPageLoaded()
        {
            pageLoadCount++;

        }

        public bool onBeforeNavigate(string url, ref string redirected)
        {
            return false;
        }

        public void onPageLoadError(string error, string url)
        {
            // Prefixes the current count so an error can be tied to how many pages had finished
            // loading, e.g. pageLoadCount=0 for a failure on the first page.
            string remarks = pageLoadCountKey + "=" + pageLoadCount.ToString();
            TraceMessage.Error("DTM_PAGE_LOAD_ERROR :: " + remarks + " Error=" + error + " url=" + url );
        }

        public void onPageLoading()
        {
        }
        public void onClose()
        {
            // Each of the two close steps has its own catch, so a failure in the bulk migration
            // branch does not stop the standalone-tool step or the final DTM_CLOSED event.
            try
            {
                string bulkMigrationDisabled = ConfigHelper.GetValueFromDCE(feature: DTMConsts.DCEBulkMigrationBaseKey, property: DTMConsts.DCEBulkMigrationDisabled);
                string cyclicExperienceDisabled = ConfigHelper.GetValueFromDCE(feature: DTMConsts.DCEBulkMigrationBaseKey, property: DTMConsts.DCEBulkMigrationCyclicExpDisabled);
                // Only the string "1" counts as disabled; null, empty or any other value leaves
                // the feature enabled.
                bool bBulkMigrationDisabled = !string.IsNullOrEmpty(bulkMigrationDisabled) && bulkMigrationDisabled.Equals("1", StringComparison.OrdinalIgnoreCase);
                bool bCyclicExperienceDisabled = !string.IsNullOrEmpty(cyclicExperienceDisabled) && cyclicExperienceDisabled.Equals("1", StringComparison.OrdinalIgnoreCase);
                if (!bBulkMigrationDisabled)
                {
                    // The export folder is cleaned whenever bulk migration is enabled, regardless
                    // of the cyclic-experience flag.
                    DTMStaticUtils.bmCleanUpExportFolder();
                    if (!bCyclicExperienceDisabled)
                    {
                        string bmCyclicExpId = FEATURESBRIDGE.BMGetCyclicExpId();
                        // Ids starting with iesUpgrade or sandboxIes are excluded, so the company
                        // is closed only for other non-empty cyclic experience ids.
                        if (!string.IsNullOrEmpty(bmCyclicExpId) && !bmCyclicExpId.StartsWith("iesUpgrade") && !bmCyclicExpId.StartsWith("sandboxIes"))
                        {
                            ProxyToQb proxy = new ProxyToQb();
                            proxy.ExecQBCommand("qbw:close_company", false);
                            TraceMessage.Info("DTMPluginCallback:: Invoked close company from plugin for bulk migration cyclic experience");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                TraceMessage.Error("DTMPluginCallback::Attempting to close company on beanstalk bulkmigration plugin close failed with some error :" + exception.Message);
            }
            // Checked outside the first try, so it runs even when bulk migration is disabled; when
            // both branches apply, the close command is sent twice.
            if (FEATURESBRIDGE.IsStandAloneToolEnabled())
            {
                try
                {
                    Helper.TrackingToSplunkAndDataLake(eventName: "DTM_STANDALONETOOL_BEANSTALK_CLOSED", transId: "", errorMsg: "", remarks: "");
                    ProxyToQb proxy = new ProxyToQb();
                    proxy.ExecQBCommand("qbw:close_company", false);
                }
                catch (Exception exception)
                {
                    TraceMessage.Error("DTMPluginCallback::Attempting to close company on beanstalk plugin close failed with some error :" + exception.Message);
                }
            }
            // Runs unconditionally after both steps and records the final page-load count with the
            // closing event.
            string remarks = pageLoadCountKey + "=" + pageLoadCount.ToString();
            Helper.TrackingToSplunkAndDataLake(eventName: "DTM_CLOSED", transId: "", errorMsg: "", remarks: remarks);
        }

        public void onPagePopUp(string url, bool isModalWindow)
        {
        }

        public void onBrowserTitleChanged(ref string browserTitle)
        {
        }

        public void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow)
        {
        }

        public void SetConfiguration(ExpandoObject _eo)
        {
        }

        public ExpandoObject GetConfiguration()
        {
            // Callers receive null here, not an empty ExpandoObject.
            return null;
        }
    }
}
