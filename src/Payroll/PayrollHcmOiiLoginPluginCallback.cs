/*
 * Reacts to browser events for the PayrollHcmOiiLoginPlugin window and drives account updates
 * through native calls and ProxyToQb commands. onBeforeNavigate records each address in currentURL
 * and issues an updateRealm command until a stored preference says the realm is updated.
 * onPageLoaded then reports the address and, on the approval-complete page for a non-assisted
 * subscription, issues enableWorkforce unless a preference already marks it done. onClose updates
 * prospect status, and every download is accepted.
 */
using BrowserCore.Interfaces;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using QuickBooks.AppShell.Plugins.Common;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    public class Featuresbridge
    {
        /// <summary>
        /// Entry points into the native FeaturesBridge.DLL, resolved when first called. The event
        /// message is a single string of comma- and semicolon-separated KEY=VALUE fields.
        /// </summary>
        [DllImport("FeaturesBridge.DLL", EntryPoint = "UpdateProspectStatus")]
        public static extern void UpdateProspectStatus();
        [DllImport("FeaturesBridge.DLL", EntryPoint = "TrackPayrollGenericEvent")]
        public static extern void TrackPayrollGenericEvent(String message);
    }

    /// <summary>
    /// AppShellCallback tag on class must be same as plugin name registered in plugins.xml
    /// </summary>
    [AppShellCallback("PayrollHcmOiiLoginPlugin")]
    internal class PayrollHcmOiiLoginPluginCallback : IBrowserCallback
    {
        private string myBrowserInstance;
        private ProxyToQb proxy = new ProxyToQb();
        /// <summary>
        /// Read once for each callback instance. A missing value is replaced on the first page load
        /// by a built-in path fragment, which is matched with Contains.
        /// </summary>
        private string approvalCompleteURL = ConfigHelper.GetConfigValue("Guideline", "ApprovalCompleteUrl");
        private string currentURL;

        public string BrowserInstance
        {
            get { return myBrowserInstance; }
        }

        public void onBrowserContextCreated(string bIId)
        {
            myBrowserInstance = bIId;
        }

        public void onPageLoaded()
        {
            if (approvalCompleteURL == null)
            {
                approvalCompleteURL = "onboard/approval/complete";
            }

            // Any value other than exactly 1 reports FALSE, including an empty one.
            string directDepositStatus = proxy.GetACEVariableValue("Payroll.DirectDepositActiveOrAppliedFor").Equals("1") ? "TRUE" : "FALSE";

            Featuresbridge.TrackPayrollGenericEvent("EVENT=GUIDELINE,ACTION=ON_LOAD_URL,PARAMS=ACCESS_POINT_NAME=GUIDELINE;" +
                "URL=" + currentURL + ";"+
                "REALM=" + proxy.GetIUSRealmId().ToString() + ";" +
                "SUBSCRIPTION_TYPE=" + GetSubscriptionType() + ";"+
                "DDSTATUS=" + directDepositStatus +";");

            // currentURL comes from the last onBeforeNavigate, so this check tests the address of
            // the most recent navigation.
            if ((approvalCompleteURL != null && currentURL.Contains(approvalCompleteURL) && !IsAssisted()))
            {
                StringBuilder preferenceValue = new StringBuilder();
                proxy.ReadPreferencesFromDB("isWorkforceEnabledInPSP", preferenceValue, false);
                // A stored TRUE in any letter case skips the command. Any other value, including
                // empty, runs it again on each matching load.
                if (preferenceValue.ToString().ToUpper() == "TRUE")
                {
                    return;
                }
                proxy.ExecQBCommand("qbw:guideline_ews_soap_request?request=enableWorkforce");
            }
        }

        private Boolean IsAssisted()
        {
            return proxy.GetACEVariableValue("Payroll.Assisted").Equals("1");
        }

        bool IBrowserCallback.onBeforeNavigate(string url, ref string redirected)
        {
            currentURL = url;
            try
            {
                StringBuilder preferenceValue = new StringBuilder();
                proxy.ReadPreferencesFromDB("isRealmUpdatedInPSP", preferenceValue, false);
                if (preferenceValue.ToString().ToUpper() == "TRUE")
                {
                    // Returns false on every path and leaves redirected unchanged. The update is
                    // retried on each navigation until the preference reads TRUE.
                    return false;
                }
                proxy.ExecQBCommand("qbw:guideline_ews_soap_request?request=updateRealm");
            }
            catch (Exception e)
            {
                TraceMessage.Error("HCM::Guideline::OnBeforeNavigate Attempting to update realm failed with error message :" + e.Message);
            }
            return false;
        }

        public void onPageLoadError(string error, string url)
        {
        }

        public void onPageLoading()
        {
        }

        public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
            // Every download is allowed; the wrapper gives an empty file path and leaves silent
            // download off.
            browserDownload = new PayrollHcmBrowserDownload(browserDownloadItem);
            return true;
        }

        public void onBrowserTitleChanged(ref String browserTitle)
        {
        }

        public void onClose()
        {
            StringBuilder preferenceValue = new StringBuilder();
            proxy.ReadPreferencesFromDB("HCM_PROSPECT_CREATED", preferenceValue, false);
            // Only T, in either case, counts as created. An empty or missing preference calls
            // UpdateProspectStatus on every close.
            if (preferenceValue.ToString().ToUpper() != "T")
            {
                Featuresbridge.UpdateProspectStatus();
            }
        }
       
        public void onPagePopUp(string url, bool isModalWindow)
        {
        }

        public void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow)
        {
        }

        public void SetConfiguration(System.Dynamic.ExpandoObject _eo)
        {
        }

        public System.Dynamic.ExpandoObject GetConfiguration()
        {
            return null;
        }
        private static string GetSubscriptionType() 
        {
            ProxyToQb proxy = new ProxyToQb();
            string subscriptionType = "";
            // Assisted takes precedence: when both flags are 1 the result is ASSISTED. DIY needs
            // the second flag at 1 while the first is not 1.
            if (proxy.GetACEVariableValue("Payroll.Assisted").Equals("1"))
            {
                subscriptionType = "ASSISTED";
            }
            else if (proxy.GetACEVariableValue("Payroll.StandardorEnhanced").Equals("1"))
            {
                subscriptionType = "DIY";
            }
            else
            {
                subscriptionType = "NONE";
            }
            return subscriptionType;
        }
    }
}
