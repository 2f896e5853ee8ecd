/*
 * Drives the step-up (MFA) flow for the signed-in user's persistent session: it builds a hydrated
 * URL to send the user to, and afterwards refreshes the web and MDI sessions.
 * getHydratedUrlForRedirection optionally adds the MFA configuration to the target URL, then
 * hydrates it through HydrationV2, with a fallback to an unscoped-ticket hydration. The refresh
 * methods and isUserSteppedUp work through QBProxy, ROAHelper and the browser instance. The only
 * state kept here is the tracker id, which tags the log entries. Failures are logged and reported
 * as false or null rather than thrown.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Web;
using ManagedCommon.Utils.Tracing;
using QuickBooks.Browser;

using ROAHelper.Model;
using ROAHelper.Utils;

namespace QuickBooks.AppShell.Plugins.Common.OIIMFA
{
    class OIIPersistentSession
    {
        /// <summary>
        /// Tracker id passed to the OIIMFALogger calls so the entries of one step-up flow can be
        /// matched up.
        /// </summary>
        string _trackerId;
        public OIIPersistentSession(string trackerId)
        {
            _trackerId = trackerId;
        }

        /// <summary>
        /// function to refresh QBO Persistent session.  This should be called after we get the updated user state with the filter 'step-up'.
        /// </summary>
        public bool refreshPersistentOIISession()
        {
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "refreshSession", "Step Up : Entering function", _trackerId, null, false, "");
            // Stays false unless the refresh call returns without throwing, so a caught exception
            // yields false.
            bool bIsSessionRefreshed = false;
            try
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "refreshSession", "Calling Refreshing Session", _trackerId, null, false, "");
                string authenticatedUserIamId = QBProxy.GetIAMUserId();
                // The refresh is done for the logged-in user's IAM id. The second IUSOptions
                // argument is fixed to true here, while getHydratedURL passes its isPayments flag
                // in that position.
                ROAHelper.Utils.IUSHelper.RefreshWebSessionSync(new ROAHelper.Model.IUSOptions(authenticatedUserIamId, true));
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "refreshSession", "Refreshed Session for user after MFA.", _trackerId, null, true, "");

                bIsSessionRefreshed = true;
            }
            catch (Exception e)
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "refreshSession", "Exception occured in refreshSession", _trackerId, e.ToString(), true, "");
            }
            return bIsSessionRefreshed;
        }

        /// <summary>
        /// method to hydrate the URL required by the feature 
        /// </summary>
        private string getHydratedURL(string url, bool isPayments = false)
        {
            TraceMessage.Info("Step Up getHydratedURL: Entering function");
            string hydratedUrl = null;
            try
            {
                string authenticatedUserIamId = QBProxy.GetIAMUserId();
                string realmId = QBProxy.GetRealmId();

                // Attempt HydV2 first
                HydV2Result hydResult = ROAHelper.Utils.HydrationV2.Core.GetHydratedURLV2Only(authenticatedUserIamId, realmId, url);
                
                // A null result, or one that reports failure, leaves hydratedUrl null, which
                // triggers the fallback below.
                if (hydResult != null && !hydResult.hasFailed())
                {
                    hydratedUrl = hydResult.authUrl;
                }
                else
                {
                    // Log the failure but continue to fallback
                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "getHydratedURL", "Failed to get Hydrated URL for MFA", _trackerId, (hydResult != null ? hydResult.ToString() : "Null result from Hydration"), true, "");
                }

                // Also reached when HydV2 succeeds but returns an empty authUrl. The fallback asks
                // for an unscoped-ticket hydration with the same user, realm and URL.
                if (String.IsNullOrEmpty(hydratedUrl))
                {
                    hydratedUrl = ROAHelper.Utils.IUSHelper.GetHydrationURLWithUnscopedTicket(new ROAHelper.Model.IUSOptions(authenticatedUserIamId, isPayments), url, realmId);
                }

                // If both attempts give nothing, the method returns null or an empty string, so
                // callers must check the result.
                if (String.IsNullOrEmpty(hydratedUrl))
                {
                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "getHydratedURL", "Failed to get Hydrated URL for MFA", _trackerId, null, true, "");
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed. The method returns whatever was set
                // before the throw, which is null if it came before any result.
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "getHydratedURL", "Exception occured in getHydratedURL", _trackerId, e.ToString(), true, "");
            }

            return hydratedUrl;
        }

        /// <summary>
        /// First level function to getHydratedURL.  Does the first level checks and calls getHydratedURL function.
        /// </summary>
        
        public string getHydratedUrlForRedirection(string urlForRedirection, bool bIsMFAWithThunk, bool useRedirectionAsThunk, string callerType, bool csd, bool collectPhoneDuringStepUp, bool dropPolicy, string configJSON = null) {
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "getHydratedUrlForRedirection", "Requesting Classy OII MFA URL.", _trackerId, bIsMFAWithThunk ? "With Thunk" : "Without Thunk", true, callerType);

            if (bIsMFAWithThunk)
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "getHydratedUrlForRedirection", "Requesting Hydrated OII MFA URL With MFA Thunking.", _trackerId, urlForRedirection, false, "");
                // With thunking, the target URL is first rewritten from the config JSON and the
                // caller's flags. Without thunking, the URL is hydrated as given.
                urlForRedirection = OIIMFAConfig.getFullyConfiguredURL(urlForRedirection, configJSON, useRedirectionAsThunk, callerType, csd, collectPhoneDuringStepUp, _trackerId, dropPolicy);
            }
            else
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "getHydratedUrlForRedirection", "Requesting Hydrated OII MFA URL Without MFA Thunking.", _trackerId, urlForRedirection, false, "");
            }

            // isPayments is left at its default of false, so the fallback path here requests a
            // non-payments ticket.
            return getHydratedURL(urlForRedirection);
        }

        /// <summary>
        /// function to refresh the MDI sessions.  This should be called after we get the updated user state with the filter 'step-up'.
        /// </summary>
        public bool refreshMDIOIISession(string browserInstanceId)
        {
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "refreshMDIOIISession", "Entering refreshMDIOIISession. Sender Info = ", _trackerId, browserInstanceId, false, "");
            bool bIsSessionRefreshed = false;
            try
            {
                // Requests a REFRESH_MDI hydration for the given browser instance. A true result
                // only means this call returned without throwing.
                QuickBooks.Browser.QBBrowser.Instance.doQBDTODHydrationAsync(browserInstanceId, null, QuickBooks.Browser.MessageType.REFRESH_MDI, null);

                bIsSessionRefreshed = true;
            }
            catch (Exception e)
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "refreshMDIOIISession", "Failed to Refresh MDI sessions.", _trackerId, e.ToString(), true, "");
                return bIsSessionRefreshed;
            }

            return bIsSessionRefreshed;
        }

        /// <summary>
        /// function to find if user is steppedup or not.
        /// </summary>
        public bool isUserSteppedUp() {
            // Checks the logged-in user through QBProxy, whereas OIIElevatedSession checks a
            // specific ticket and auth id.
            return QBProxy.isLoggedInUserSteppedUp();    
        }
    }
}
