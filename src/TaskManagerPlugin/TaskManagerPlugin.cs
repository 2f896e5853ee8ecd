/*
 * Registers the task-manager web page as an MDI browser plugin and works out the URL it opens.
 * Configured values can replace the built-in default.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using QuickBooks.AppShell;
using ManagedCommon.Utils.Tracing;
using ManagedCommon.QBEnvironment;

using QuickBooks.AppShell.Plugins.Common;

namespace QuickBooks.AppShell.Plugins.TaskManagerPlugin
{
    [AppShellPlugin("qbdt-approval-taskmanager-ui",
    "https://taskmanager.example/app/taskmanagerDT",
    "MDI", "QBDT_OII",
    AuthRealmRequired = "true",
    WindowTitle = "Track and approve transactions",
    Width = "1024",
    Height = "768",
    MinWidth = "1024",
    MinHeight = "768",
    BringMDIWindowToTop = "true",
    IsWindowResizable = "True",
    HapId = "article000008",
    EnableFileDownload = "False")]
    class TaskManagerPlugin
    {
        public const string taskmanagerURL = "https://taskmanager.example/app/taskmanagerDT";
        /// <summary>
        /// The URL is recomputed on every read by calling GetTaskManagerURL.
        /// </summary>
        public string Url
        {
            get
            {
                return GetTaskManagerURL();
            }
        }

        /// <summary>
        /// The URL is chosen in order: the built-in default, then the environment base URL for
        /// TASKMANAGER_PLUGIN, then the DCE TaskManagerPlugin/URL value, and each later non-empty
        /// value wins. Only these overrides get the query string; for example, base B with realm R
        /// and GUID G gives B?realmId=R&amp;guid=G.
        /// </summary>
        public string GetTaskManagerURL()
        {
            string launchUrl = taskmanagerURL;

            // If any step throws, the URL chosen so far is kept. A failure reading DCE after an
            // environment URL was found still returns that environment URL, while a failure
            // fetching the realm or GUID returns the default.
            try
            {
                QBEnvironment qbEnv = QBEnvironment.CreateQBEnvironment(); 
                String sURL = string.Empty;

                String sRealmId = CommonBizObjects.Instance.GetRealmId();
                String sCompanyFileGUID = CommonBizObjects.Instance.GetCompanyFileGuid();
                String sParams = "?realmId=" + sRealmId + "&guid=" + sCompanyFileGUID;

                if (qbEnv != null)
                {
                    sURL = qbEnv.ReadBaseURLForKey("TASKMANAGER_PLUGIN");
                    if (!String.IsNullOrEmpty(sURL))
                    {
                        launchUrl = sURL + sParams;
                    }
                }

                sURL = ConfigHelper.GetValueFromDCE("TaskManagerPlugin", "URL");
                if (!String.IsNullOrEmpty(sURL))
                {
                    launchUrl = sURL + sParams;
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error(string.Format("QBDTApprovals_ERROR::GetTaskManagerURL: Exception Occurred while retriving data from DCE!! Message: {0}", e.Message));
            }

            return launchUrl;
        }
    }
}
