/*
 * Provides the script-side objects for the PayrollLegacyToSymphony plugins: two preferences
 * objects and LToSBridge. The bridge builds a CAMPS URL the same way CampsUtils does, then tries
 * to swap it for a hydrated URL tied to the current user and realm. It also triggers browser login
 * hydration, routes log lines from script, reports whether the user is an admin, and formats the
 * primary contact read from the native DLL. getCampsURL, performLoginAndHydration, isQBDTAdminUser
 * and getPrimaryContactInfo trace exceptions and return fallback values instead of throwing.
 */
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using Microsoft.CSharp;
using Microsoft.Win32;
using ManagedConfigEngine;
using Newtonsoft.Json;
using QBBizObjects.BizInterOps;
using QBBizObjects.BizInterOps.Payments;
using QBBizObjects.Utils;
using QBBizObjects.Utils.Payments;
using QBNativeBridge.DataAccess;
using ROAHelper.Model;
using ROAHelper.Utils;
using ROAHelper.Utils.HydrationV2;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Windows;
using QuickBooks.AppShell.Plugins.Common;
using BrowserCore;
using QuickBooks.AppShell.Plugins.CEFBrowserPlugin;
using System.Net.NetworkInformation;
using System.Diagnostics;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    /// <summary>
    /// The two prefs objects belong to different PluginIds; LToSBridge below is registered only for
    /// the first of them.
    /// </summary>
    [AppShellJSObject("L2SMPrefsBizObject", PluginId = "PayrollLegacyToSymphonyPlugin")]
    class L2SMPrefsBizObject : PrefsBizObject{ }

    [AppShellJSObject("L2SMPostExpirationPrefsBizObject", PluginId = "PayrollLegacyToSymphonyPostExpirationPlugin")]
    class L2SMPostExpirationPrefsBizObject : PrefsBizObject{ }

    [AppShellJSObject("LToSBridge", PluginId = "PayrollLegacyToSymphonyPlugin")]
    class LToSBridge : QBNativeBridge.DataAccess.PayrollSubscriptionInfo
    {
        private const string SRC_PARAM = "src";
        private const string PAYROLL_LK_PARAM = "payrollLK";

        public string getCampsURL()
        {
            // This lookup sits outside the try, so a failure here reaches the script caller
            // unhandled.
            string campsURL = QuickBooks.AppShell.Plugins.CampsHelpMenu.CampsHelpMenuPlugin.GetCampsServiceURL();
            string errorMessage = "";
            try
            {
                // enrich URL with necessary query params
                UriBuilder uriBuilder = new UriBuilder(campsURL);
                // Same enrichment as CampsUtils.GetCampsUrl: existing query keys are kept, and src
                // and payrollLK are overwritten from the PayPerEmployeeContext singleton.
                var query = HttpUtility.ParseQueryString(uriBuilder.Query);
                query[SRC_PARAM] = PayPerEmployeeContext.Instance.getSource();
                query[PAYROLL_LK_PARAM] = PayPerEmployeeContext.Instance.getPayrollLK();
                uriBuilder.Query = query.ToString();
                // campsURL is updated before hydration starts, so if hydration throws, the
                // enriched but unhydrated URL is returned.
                campsURL = uriBuilder.Uri.AbsoluteUri;
                //Hydrate new CAMPS URL using domain based hydration only.
                CommonBusinessLogic helper = new CommonBusinessLogic();
                String userId = helper.GetIUSUserId();
                String realmId = helper.GetRealmId();
                // Asks for a hydrated URL for this user and realm through the V2 path only; on
                // success the final URL is carried in authUrl.
                HydV2Result res = ROAHelper.Utils.HydrationV2.Core.GetHydratedURLV2Only(userId, realmId, campsURL);

                // A null result and a failed result are treated alike: the enriched URL is kept
                // and the failure is traced.
                if (res != null && !res.hasFailed())
                {
                    campsURL = res.authUrl;
                }
                else
                {
                    TraceMessage.Error("LTSM:: getCampsURL Failed to get CAMPS hydrated URL");
                }                    
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                // If UriBuilder rejected the service URL, campsURL is still the raw service URL at
                // this point.
                TraceMessage.Error("LTSM:: getCampsURL Exception occured. Value = " + errorMessage);
            }
            return campsURL;
        }

        public bool performLoginAndHydration(String browserInstanceId, String configVal)
        {
            bool hydrationStatus = false;
            String errorMessage = "";
            try
            {
                // Delegates to the shared browser instance with a null second argument and
                // REQUEST_AUTHTOKEN as the message type; configVal is passed through unchanged.
                hydrationStatus = QuickBooks.Browser.QBBrowser.Instance.doQBDTODHydration(browserInstanceId, null, QuickBooks.Browser.MessageType.REQUEST_AUTHTOKEN, configVal);

                if (hydrationStatus)
                {
                    TraceMessage.Debug("LTSM:: performLoginAndHydration. Completed.");
                }
                else
                {
                    TraceMessage.Error("LTSM:: performLoginAndHydration. Failed.");
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                TraceMessage.Error("LTSM:: performLoginAndHydration Exception occured. Value = " + errorMessage);
            }

            // Returns false both when hydration reports failure and when it throws.
            return hydrationStatus;
        }

        /// <summary>
        /// Lets page script write to the trace log: at Error level when isError is true, otherwise
        /// at Debug.
        /// </summary>
        public void printLogs(String message, bool isError)
        {
            if (isError)
            {
                TraceMessage.Error(message);
            }
            else
            {
                TraceMessage.Debug(message);
            }
        }

        public void splunkToLog(String message)
        {
            // Uses TrackLoginSync, not the TrackPayrollGenericEvent that the PayPerEE bridges'
            // logToSplunk calls; there is no try, so native failures reach the caller.
            FEATURESBRIDGE.TrackLoginSync(message);
        }

        public bool isQBDTAdminUser()
        {
            bool isAdmin = false;
            String errorMessage = "";
            try
            {
                ProxyToQb proxyToQb = new ProxyToQb();
                // isAdmin stays false when the proxy throws, so a failed check reads as a
                // non-admin user.
                isAdmin = proxyToQb.IsAdminUser();
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                TraceMessage.Error("LTSM:: isQBDTAdminUser Exception occured. Value = " + errorMessage);                
            }
            return isAdmin;
        }

        /// <summary>
        /// The shape of the JSON the native call writes. Json.NET matches these field names without
        /// regard to case, and a field absent from the JSON keeps its empty default.
        /// </summary>
        public class PrimaryContactInfoResponse
        {
            public string firstName = "";
            public string lastName = "";
            public string maskedEmailAddress = "";
        }

        public string getPrimaryContactInfo()
        {
            // Every failure path returns this single space; only a successful parse replaces it.
            String primaryContactString = " ";
            String errorMessage = "";
            try
            {
                // Buffer size is a fixed size of 2KB.
                int bufferSize = 2048;
                // bufferSize is both the StringBuilder capacity and the length handed to the
                // native call.
                StringBuilder strprimaryContactInfo = new StringBuilder(bufferSize);

                FEATURESBRIDGE.getPrimaryContactDetails(strprimaryContactInfo, bufferSize);

                PrimaryContactInfoResponse primaryContactDetails;
                string formattedPrimaryContactInfo = strprimaryContactInfo.ToString();

                if (!string.IsNullOrEmpty(formattedPrimaryContactInfo))
                {
                    // Invalid JSON throws here and lands in the catch, leaving the single space in
                    // place. The JSON literal null yields a null object, and the field reads below
                    // then throw into the same catch.
                    primaryContactDetails = JsonConvert.DeserializeObject<PrimaryContactInfoResponse>(formattedPrimaryContactInfo);
                }
                else
                {
                    TraceMessage.Error("LTSM:: Failed to get user data");
                    return primaryContactString;
                }
                

                // The three values are joined as ", first last (masked), ", with the separators
                // included in the result. For example, "Ann", "Lee" and "a***" give ", Ann Lee
                // (a***), ".
                String firstName = primaryContactDetails.firstName;
                String lastName = primaryContactDetails.lastName;
                String maskedEmailAddress = primaryContactDetails.maskedEmailAddress;

                // creating string according to new string format
                primaryContactString = ", " + firstName + " " + lastName + " " + "(" + maskedEmailAddress + ")" + ", ";

            }
            catch(Exception jsonEx)
            {
                errorMessage = jsonEx.Message;
                TraceMessage.Error("LTSM:: Error occured in getPrimaryContactInfo()."+ errorMessage);
            }
            return primaryContactString;
        }
    }
}
