/*
 * Runs the multi-factor step-up flow for a logged-in OII user and turns each outcome into a
 * redirection URL for the browser. getHydratedMFAURLWithRedirectionExt checks that MFA is enabled
 * and that the user is allowed, then asks OIIPersistentSession for a hydrated URL; on success it
 * stores the success and failure URLs and marks that a session refresh is owed. setMFAStatus later
 * receives the result and records it through OIIElevatedSession. It then performs the owed refresh
 * and returns either the success URL or a failure URL that carries an errorCode query parameter.
 * The tracker id, browser instance id, stored URLs and refresh flag are instance state shared
 * across these calls, so the calls of one flow go to the same instance. Virtual members let
 * subclasses change the plugin type, collection-only mode and where the redirection URLs are kept.
 */
using System;
using System.Text;
using System.Web;

/// <summary>
/// This is the Implementation for OIIMFA Provider
/// This encapsulates calls to FeaturesBridge.dll
/// To start MFA Flow while OII Login is in Progress
/// General MFA APIs are also in this file.
/// </summary>

namespace QuickBooks.AppShell.Plugins.Common.OIIMFA
{
    /// <summary>
    /// Implements three interfaces with one set of public methods; getPluginType, isCollectionOnly,
    /// canShareDetails, useRedirectionURLAsThunk and the URL getters and setters are the
    /// overridable parts.
    /// </summary>
    public class OIIMFAProvider : IMFAProvider, IMFAProviderInternal, IMFAPlugin
    {

        /// <summary>
        /// List of errors returned from QBDT to browser.
        /// </summary>
        static int ERROR_NONE = 0;
        /// <summary>
        /// Each nonzero code is a failure, and createURLWithReturnCode appends it to a failure URL
        /// as errorCode=&lt;n&gt;. ERROR_NONE instead leads to the success or given URL with no
        /// code. setMFAStatus passes a caller's nonzero completionCode through as it is, so codes
        /// outside this list can also reach the URL.
        /// </summary>
        static int ERROR_NOPHONEREGISTERED = 1;
        static int ERROR_USERNOTALLOWEDMFA = 2;
        static int ERROR_QBDTOIIMFADISABLED = 3;
        static int ERROR_REFRESHSESSION = 4;
        static int ERROR_QBSETSTATUS = 5;
        static int ERROR_MFANOTCOMPLETE = 6;
        static int ERROR_HYDRATIONFAILURE = 7;
        static int ERROR_SETSTATUSGEN = 8;
        static int ERROR_INVALIDARGUMENT = 9;
        static int ERROR_PROVIDERINTERNAL = 10;
        static int ERROR_SERVICEERROR = 11;

        /// <summary>
        /// List of Plugin Type
        /// </summary>
        protected static int PLUGIN_TYPE_INSTRINSIC = 1;
        /// <summary>
        /// getPluginType returns EXTRINSIC unless overridden; the value goes to FeaturesBridge as
        /// the flowType of the step-up check and to OIIElevatedSession.setMFAStatusInQB.
        /// </summary>
        protected static int PLUGIN_TYPE_EXTRINSIC = 2;

        /// <summary>
        /// List of Phone Status returned from QBDT to browser.
        /// </summary>
        static int NO_PHONE_PRESENT = 0;
        /// <summary>
        /// getPhoneStatus maps the native phone count and unverified flag onto these values;
        /// PHONE_STATUS_ERROR is returned only when that call throws.
        /// </summary>
        static int UNVERIFIED_PHONE_PRESENT = 1;
        static int VERIFIED_PHONE_PRESENT = 2;
        static int PHONE_STATUS_ERROR = -1;

        /// <summary>
        /// The current OII login tracker id for this log in Instance
        /// </summary>
        private string _browserInstanceId = null;
        /// <summary>
        /// Redirection URLs remembered by getHydratedMFAURLWithRedirectionExt through the virtual
        /// setters. A non-empty failure URL read back from the getter takes precedence over any
        /// failure URL passed in later, in createURLWithReturnCode, getFailureURLForRedirection and
        /// setMFAStatus.
        /// </summary>
        protected string _urlForRedirectionOnFailures = null;
        protected string _urlForRedirectionOnSuccess = null;
        /// <summary>
        /// _trackerId tags every log line. isSteppedUpAlready, getHydratedMFAURLWithRedirectionExt
        /// and revokeElevatedTicket replace it with a fresh GUID at the start. getURLForRedirection
        /// and doMfaCleanup keep it, creating one only if it is empty. setMFAStatus and
        /// refreshSession adopt the caller's id.
        /// </summary>
        private string _trackerId = null;
        /// <summary>
        /// Becomes true only after a URL was hydrated successfully. It is cleared when both session
        /// refreshes succeed, when MFA is reported incomplete, or when doMfaCleanup's persistent
        /// refresh succeeds; while it is true, setMFAStatus and doMfaCleanup still owe a refresh.
        /// </summary>
        private bool _shouldCallRefresh = false;

        /// <summary>
        /// Read-only access for subclasses: _trackerId changes only through the initialize methods,
        /// and _browserInstanceId only through setBrowserInstance.
        /// </summary>
        protected string TrackerId { get { return _trackerId;} }
        protected string BrowserInstance { get { return _browserInstanceId; } }

        /// <summary>
        /// initialize TrackerId if it doesn't exist.
        /// If the TrackerId already exists - use the same (eg., in case of collection only.)
        /// </summary>
        void initializeTrackerId( bool force = false)
        {
            // With force set, the id is renewed on every call, so each forced call starts a new
            // log trail; without it, an existing id is kept.
            if (string.IsNullOrEmpty(_trackerId) || force == true)
            {
                _trackerId = Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Lets this call log under the tracker id the caller supplies; a null or empty id falls
        /// back to keeping, or creating, this instance's own id.
        /// </summary>
        void initializeTrackerFromExternal(string trackerId)
        {
            if (!string.IsNullOrEmpty(trackerId))
            {
                _trackerId = trackerId;
            }
            else
            {
                initializeTrackerId(false);
            }
        }

        /// <summary>
        /// Append the redirection URL with Return Code (Errors) so that
        /// the redirection URL can handle it.
        /// </summary>
        private string appendURLWithReturnCode(string failureUrl, int returnCode)
        {
            // Falls back to the configured failed URL, with no errorCode, if UriBuilder throws,
            // for example on a null or malformed failureUrl.
            string returnURL = OIIMFAConfig.OIIMFAFailedURL;
            try
            {
                UriBuilder uriBuild = new UriBuilder(failureUrl);
                // Query includes the leading '?', so a length of 1 means an empty query. The '?'
                // is stripped before joining because the Query setter adds one back. Example: a
                // URL whose query is ?a=1, with code 4, ends in ?a=1&errorCode=4; a URL with no
                // query gets ?errorCode=4.
                if (uriBuild.Query != null && uriBuild.Query.Length > 1)
                {
                    uriBuild.Query = uriBuild.Query.Substring(1) + "&" + String.Format("errorCode={0}", returnCode);
                }
                else
                {
                    uriBuild.Query = String.Format("errorCode={0}", returnCode);
                }
                returnURL = uriBuild.Uri.AbsoluteUri;
            }
            catch (Exception exc)
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "appendURLWithReturnCode",
                    "Exception occured", _trackerId, exc.ToString());
            }
            return returnURL;
        }

        /// <summary>
        /// Create the redirection URL with Return Code (Errors) so that
        /// the redirection URL can handle it.
        /// </summary>
        private string createURLWithReturnCode(string returnURL, int returnCode)
        {
            // For ERROR_NONE the given URL is returned untouched, even if null. For any other code
            // the base is chosen in order: the stored failure URL, then returnURL, then the
            // configured failed URL, and errorCode is appended to it. Example: with no stored URL,
            // a returnURL and code 7, the result is returnURL plus errorCode=7. An exception
            // leaves the configured failed URL without a code.
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "createURLWithReturnCode", "Entering", _trackerId);

            string createdReturnURL = OIIMFAConfig.OIIMFAFailedURL;
            if (returnCode != ERROR_NONE)
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "createURLWithReturnCode", "Error occured. Creating Error URL. Error = ", _trackerId, Convert.ToString(returnCode));
                try
                {
                    string urlForRedirectionOnFailures = getFailureRedirectionURL();
                    if (!string.IsNullOrEmpty(urlForRedirectionOnFailures))
                    {
                        createdReturnURL = urlForRedirectionOnFailures;
                    }
                    else if (!string.IsNullOrEmpty(returnURL))
                    {
                        createdReturnURL = returnURL;
                    }
                    else
                    {
                        createdReturnURL = OIIMFAConfig.OIIMFAFailedURL;
                    }

                    if (!string.IsNullOrEmpty(createdReturnURL))
                    {
                        createdReturnURL = appendURLWithReturnCode(createdReturnURL, returnCode);
                    }
                }
                catch (Exception exc)
                {
                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "createURLWithReturnCode",
                        "Exception occured",
                        _trackerId,
                        exc.ToString());
                }
            }
            else
            {
                createdReturnURL = returnURL;
            }
            return createdReturnURL;
        }

        /// <summary>
        /// Picks the failure URL in order: the stored failure URL, then the argument, then the
        /// configured failed URL. It adds no error code; callers pass the result to
        /// createURLWithReturnCode, which applies the same stored-URL preference again.
        /// </summary>
        private string getFailureURLForRedirection(string failureURLForRedirection)
        {
            string urlToRedirect = null;
            string urlForRedirectionOnFailures = getFailureRedirectionURL();
            if (string.IsNullOrEmpty(urlForRedirectionOnFailures))
            {
                if (string.IsNullOrEmpty(failureURLForRedirection))
                {
                    urlToRedirect = OIIMFAConfig.OIIMFAFailedURL;
                }
                else
                {
                    urlToRedirect = failureURLForRedirection;
                }
            }
            else
            {
                urlToRedirect = urlForRedirectionOnFailures;
            }
            return urlToRedirect;
        }

        /// <summary>
        /// Check if this User can do OII MFA or not.
        /// The options are User doest have any Verified Phones Registered - Option: A user with no phone was logging in.
        /// User is not MasterAdmin/CA - Option: User was not allowed to do MFA.
        /// The user can do MFA.
        /// </summary>
        int checkMFAForLoggedInUser(bool checkPhone, ref int phoneCount, ref bool isUnverifiedPhoneAvailable, string trackerId)
        {
            // The result is the code FeaturesBridge writes into isAllowedCode, starting from
            // ERROR_NONE; the native bool return is not used. phoneCount and
            // isUnverifiedPhoneAvailable are ref parameters handed straight to the native call.
            int isAllowedCode = ERROR_NONE;
            try
            {
                QBProxy.isStepUpAllowedForLoggedInOIIUser(getPluginType(), ref isAllowedCode, checkPhone, ref phoneCount, ref isUnverifiedPhoneAvailable, _trackerId);
            }
            catch (Exception exc)
            {
                // Any exception, such as a missing DLL or entry point, maps to
                // ERROR_PROVIDERINTERNAL, and every caller treats that code as not allowed.
                isAllowedCode = ERROR_PROVIDERINTERNAL;
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "checkMFAForLoggedInUser",
                                  "Exception occured while checking user.",
                                  _trackerId,
                                  exc.ToString(), true);
            }
            return isAllowedCode;
        }

        /// <summary>
        /// Do Post MFA Activity - This will increase the life of the MDI session.
        /// </summary>
        protected int doRefreshSession()
        {
            // Refreshes the persistent session first, and the MDI session for _browserInstanceId
            // only if that worked. Either failure returns ERROR_REFRESHSESSION and leaves
            // _shouldCallRefresh set so a later call can retry; success clears the flag.
            // Exceptions from the session calls are not caught here.
            int retError = ERROR_NONE;
            
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "doRefreshSession", "MFA is complete. Refreshing session.", _trackerId);
            OIIPersistentSession persSession = new OIIPersistentSession(_trackerId);
            if (!persSession.refreshPersistentOIISession())
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "doRefreshSession",
                    "Failed to Refreshing session.", _trackerId, null, true, this.GetType().Name);
                retError = ERROR_REFRESHSESSION;
            }
            else if (!persSession.refreshMDIOIISession(_browserInstanceId))
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "doRefreshSession",
                    "Failed to Refresh MDI sessions.", _trackerId, null, true, this.GetType().Name);
                retError = ERROR_REFRESHSESSION;
            }
            else
            {
                _shouldCallRefresh = false;
            }
            return retError;
        }

        /// <summary>
        /// Returns true only when MFA is enabled, an auth id is obtained and OIIElevatedSession
        /// reports the ticket as stepped up; each other path, including an exception, returns
        /// false.
        /// </summary>
        public bool isSteppedUpAlready(string ticket)
        {
            initializeTrackerId(true);
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "isSteppedUpAlready",
                  "Requesting to check if user is Stepped Up.", _trackerId, null, true);
            bool result = false;
            try
            {
                if (OIIMFAConfig._isOIIMFAEnabled == true)
                {
                    string authId = null;
                    if (QBProxy.getAuthId(ref authId))
                    {
                        var elevSession = new OIIElevatedSession(authId, ticket, _trackerId);
                        result = elevSession.isSteppedUp();
                    }
                    else
                    {
                        OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "isSteppedUpAlready",
                       "Failed to get AuthId", _trackerId, null, true);
                    }
                }
                else
                {
                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "isSteppedUpAlready",
                       "QBDT OII MFA is disabled.", _trackerId, null, true);
                }
            }
            catch (Exception exc)
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "isSteppedUpAlready",
                   "Exception occured in isSteppedUpAlready", _trackerId, exc.ToString(), true);
                result = false;
            }
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "isSteppedUpAlready",
                      "Is Stepped Up returning.", _trackerId, result ? "True" : "False", true);

            return result;
        }


        /// <summary>
        /// Given by a url, append tracking id and state.
        /// This function may result in QBDT FILE LOCKED
        /// This returns a URL with Policy (to do OII MFA)
        /// Set the browser in Step Up Mode.
        /// When Allowed to do MFA.
        /// </summary>
        public string getHydratedMFAURLWithRedirectionExt(string urlForRedirection, string urlForRedirectionOnFailures, string configJSON)
        {
            // A fresh tracker id per request keeps each step-up attempt's log lines apart.
            initializeTrackerId(true);
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "getHydratedMFAURLWithRedirection",
                  "Requesting OII MFA URL. ", _trackerId, urlForRedirection, true, this.GetType().Name);
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "getHydratedMFAURLWithRedirection",
                  "Configuration: ", _trackerId, configJSON, true, this.GetType().Name);
            string urlToRedirect = null;
            int retError = ERROR_NONE;
            int allowedForUser = ERROR_NONE;
            int phoneCount = 0;

            try
            {
                if (OIIMFAConfig._isOIIMFAEnabled == true)
                {

                    OIIPersistentSession persSession = new OIIPersistentSession(_trackerId);
                    // An already stepped-up user is only logged as a warning; the flow still goes
                    // on to a new hydration.
                    if (persSession.isUserSteppedUp())
                    {
                        OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.WARNING, "getHydratedMFAURLWithRedirection", "User has already stepped up before starting.", _trackerId, null, true, this.GetType().Name);
                    }

                    bool unVerifiedPhoneExists = false;
                    // phoneCount and unVerifiedPhoneExists from this check feed both the
                    // collection-only decision and the no-phone flag passed to hydration.
                    allowedForUser = checkMFAForLoggedInUser(true, ref phoneCount, ref unVerifiedPhoneExists, _trackerId);
                    bool isCollOnly = false;
                    if (this.isCollectionOnly() == true)
                    {
                        // Collection-only mode is passed on only when at least one phone exists
                        // and none is unverified. Example: 2 phones, none unverified, gives true,
                        // while 0 phones or any unverified phone gives false. Plugins that are not
                        // collection-only always pass false.
                        isCollOnly = (unVerifiedPhoneExists == true) || (phoneCount == 0) ? false : true;
                    }

                    if (allowedForUser == ERROR_NONE)
                    {
                        OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "getHydratedMFAURLWithRedirection",
                              "StepUp allowed For this User. ", _trackerId, "Starting Hydration");
                        // The failure URL is stored before hydrating so that, if hydration fails,
                        // createURLWithReturnCode builds the error URL from it.
                        setFailureRedirectionURL(urlForRedirectionOnFailures);
                        // phoneCount == 0 is passed as the no-phone flag; canShareDetails,
                        // useRedirectionURLAsThunk and the runtime type name come from overridable
                        // members, so a subclass changes the hydrated URL.
                        urlToRedirect = persSession.getHydratedUrlForRedirection(urlForRedirection, true, useRedirectionURLAsThunk(), this.GetType().Name,
                                                       canShareDetails(), phoneCount == 0, isCollOnly, configJSON);
                        if (string.IsNullOrEmpty(urlToRedirect))
                        {
                            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "getHydratedMFAURLWithRedirection",
                                "Request to Hydrate URL failed",
                                _trackerId,
                                "Not doing Step Up", true, this.GetType().Name);
                            retError = ERROR_HYDRATIONFAILURE;
                            urlToRedirect = createURLWithReturnCode(urlForRedirectionOnFailures, ERROR_HYDRATIONFAILURE);
                        }
                        else
                        {
                            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "getHydratedMFAURLWithRedirection",
                                "Request to Hydrate URL succeeded",
                                _trackerId,
                                "Starting Step Up");
                            // After a successful hydration a session refresh is owed, and
                            // setMFAStatus will later prefer the stored success URL over the one
                            // it is given.
                            _shouldCallRefresh = true;
                            setSuccessRedirectionURL(urlForRedirection);
                            setFailureRedirectionURL(urlForRedirectionOnFailures);
                        }
                    }
                    else
                    {
                        OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "getHydratedMFAURLWithRedirection",
                              "StepUp Not allowed For this User. ", _trackerId,
                              "Not doing Step Up", true, this.GetType().Name);
                        // Only the two known refusal codes are passed on; any other code,
                        // including ERROR_PROVIDERINTERNAL from an exception in the check, becomes
                        // ERROR_PROVIDERINTERNAL.
                        if (allowedForUser == ERROR_NOPHONEREGISTERED)
                            retError = ERROR_NOPHONEREGISTERED;
                        else if (allowedForUser == ERROR_USERNOTALLOWEDMFA)
                            retError = ERROR_USERNOTALLOWEDMFA;
                        else
                            retError = ERROR_PROVIDERINTERNAL;
                        urlToRedirect = createURLWithReturnCode(urlForRedirectionOnFailures, retError);
                    }
                }
                else
                {
                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "getHydratedMFAURLWithRedirection",
                        "QBDT OII MFA is disabled.", _trackerId, null, true);
                    retError = ERROR_QBDTOIIMFADISABLED;
                    urlToRedirect = createURLWithReturnCode(urlForRedirectionOnFailures, ERROR_QBDTOIIMFADISABLED);
                }
            }
            catch (Exception exc)
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "getHydratedMFAURLWithRedirection",
                      "Exception occured in getHydratedMFAURLWithRedirectionExt",
                      _trackerId, exc.ToString(), true, this.GetType().Name);
                // If urlToRedirect is still empty after an exception, the block below builds the
                // failure URL using this code.
                retError = ERROR_PROVIDERINTERNAL;
            }

            // A last step so the caller gets a failure URL rather than an empty one. Example: with
            // no stored failure URL and code 10, the result is urlForRedirectionOnFailures plus
            // errorCode=10, or the configured failed URL plus it when that argument is empty.
            if (string.IsNullOrEmpty(urlToRedirect))
            {
                // In case of collection, we must return the failure URL provided by the plugin.
                urlToRedirect = createURLWithReturnCode(getFailureURLForRedirection(urlForRedirectionOnFailures), retError);
            }
            return urlToRedirect;
        }

        /// <summary>
        /// Subclasses override this to return true. That sets the collection-only hydration flag
        /// here and in getURLForRedirection, and turns on the rewrite in
        /// removePolicyFromURLForPlugin.
        /// </summary>
        public virtual bool isCollectionOnly()
        {
            return false;
        }

        /// <summary>
        /// Given by a url, append tracking id and state.
        /// This function may result in QBDT FILE LOCKED
        /// This returns a URL with Policy (to do OII MFA)
        /// Set the browser in Step Up Mode.
        ///  When Allowed to do MFA.
        /// </summary>
        public string getHydratedMFAURLWithRedirection(string urlForRedirection, string urlForRedirectionOnFailures)
        {
            // Same as the Ext form, with no configuration JSON.
            return getHydratedMFAURLWithRedirectionExt(urlForRedirection, urlForRedirectionOnFailures, null);
        }

        /// <summary>
        /// Given by the ticket, ask FeaturesBridge.dll to revoke the MFA Ticket.
        /// We should call this - when the TXN is done.
        /// </summary>
        public bool revokeElevatedTicket(string ticket)
        {
            // Uses the same enabled and auth-id gating as isSteppedUpAlready; it returns what
            // OIIElevatedSession.revokeIfSteppedUp reports, and false on every other path.
            initializeTrackerId(true);
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "revokeElevatedTicket",
               "Revoking Elevated Ticket. ", _trackerId, "", true, this.GetType().Name);
            bool result = false;
            try
            {
                if (OIIMFAConfig._isOIIMFAEnabled == true)
                {
                    string authId = null;
                    if (QBProxy.getAuthId(ref authId))
                    {
                        var elevSession = new OIIElevatedSession(authId, ticket, _trackerId);
                        result = elevSession.revokeIfSteppedUp();
                    }
                    else
                    {
                        OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "revokeElevatedTicket",
                           "Failed to get AuthId", _trackerId, null, true);
                    }
                }
                else
                {
                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "revokeElevatedTicket",
                        "QBDT OII MFA is disabled.", _trackerId, null, true);
                }
            }
            catch (Exception e)
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "revokeElevatedTicket",
                      "Exception occured. ", _trackerId, e.ToString(), true, this.GetType().Name);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Change Given URL to be redicted to with our tracking id and state
        /// This function wont result in QBDT FILE LOCKED
        /// This does not return a Policy URL, just the same URL with attached state.
        /// </summary>
        public string getURLForRedirection(bool isHydrationRequired, string urlForRedirection, string failureUrlForRedirection, int returnCode)
        {
            // Unlike the MFA entry points, an existing tracker id is kept, so these log lines join
            // the current flow.
            initializeTrackerId(false);
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "getURLForRedirection", "Requesting Granular OII MFA URL. Redirection URL = ", _trackerId, urlForRedirection, true, this.GetType().Name);


            string urlToRedirect = null;
            try
            {
                if (!string.IsNullOrEmpty(urlForRedirection))
                {
                    // With a nonzero returnCode this can swap urlForRedirection for the stored
                    // failure URL before appending errorCode, since createURLWithReturnCode
                    // prefers that URL; with ERROR_NONE the URL passes through unchanged.
                    urlToRedirect = createURLWithReturnCode(urlForRedirection, returnCode);
                    if (isHydrationRequired)
                    {
                        OIIPersistentSession persSession = new OIIPersistentSession(_trackerId);
                        // Every hydration flag here is false except collection-only mode, unlike
                        // the hydration in getHydratedMFAURLWithRedirectionExt; the result
                        // replaces the URL built above.
                        urlToRedirect = persSession.getHydratedUrlForRedirection(urlToRedirect,
                                        false, false, this.GetType().Name, false, false, isCollectionOnly(), null);
                    }
                }
                else
                {
                    // A missing redirection URL with no error is treated as ERROR_INVALIDARGUMENT,
                    // so the failure URL built below carries code 9.
                    if (returnCode == ERROR_NONE)
                    {
                        returnCode = ERROR_INVALIDARGUMENT;
                    }
                }
            }
            catch (Exception exc)
            {
                returnCode = ERROR_PROVIDERINTERNAL;
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR,
                   "getURLForRedirection", 
                   "Exception occured in getURLForRedirection",
                   _trackerId,
                   exc.ToString(), true, this.GetType().Name);
            }

            // Example: an empty urlForRedirection, returnCode 0, no stored failure URL and a given
            // failureUrlForRedirection yield that URL plus errorCode=9.
            if (string.IsNullOrEmpty(urlToRedirect))
            {
                // In case of collection, we must return the failure URL provided by the plugin.
                urlToRedirect = createURLWithReturnCode(getFailureURLForRedirection(failureUrlForRedirection), returnCode);
            }
            return urlToRedirect;
        }

        /// <summary>
        /// Given by trackerId - notify featuresDLL of the MFA status
        /// If the StepUp is success - featuresDLL will notify that to OII backend.
        /// This function would return a redirection URL - with success (or failure) parameters.
        /// </summary>
        public string setMFAStatus(bool isMFAComplete, string authId, string payload, string inputURLForRedirection,
                                    string failureURLForRedirection, string trackerId, int completionCode)
        {
            // Logs under the tracker id the caller supplies, or keeps this instance's id if none
            // is given.
            initializeTrackerFromExternal(trackerId);
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "setStatus", "MFA Complete Call Received.", _trackerId, (isMFAComplete) ? "MFA Succeeded" : "MFA Failed", true, this.GetType().Name);

            String resultStatus = String.Empty;
            int returnCode = ERROR_NONE;
            try
            {
                if (OIIMFAConfig._isOIIMFAEnabled == true)
                {
                    if (isMFAComplete == true)
                    {
                        // A refresh owed from hydration is tried before the status is recorded.
                        // Its code is not used here, but a failure leaves _shouldCallRefresh set,
                        // so the refresh after the try block runs again and reports its code.
                        if (_shouldCallRefresh)
                        {
                            doRefreshSession();
                        }

                        int phoneCount = 0;
                        bool unverifiedPhoneExists = false;
                        // Rechecks permission without the phone check before recording the
                        // completion; a refusal code becomes the returned failure code.
                        returnCode = checkMFAForLoggedInUser(false, ref phoneCount, ref unverifiedPhoneExists, trackerId);
                        if (returnCode == ERROR_NONE)
                        {
                            var elevSession = new OIIElevatedSession(authId, payload, _trackerId);
                            // authId and payload go to OIIElevatedSession to record the outcome; a
                            // false result becomes ERROR_QBSETSTATUS (5).
                            if (!elevSession.setMFAStatusInQB(isMFAComplete, this.canShareDetails(), this.getPluginType()))
                            {
                                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "setStatus", "Failed to setMFAStatusInQB.", _trackerId, null, true, this.GetType().Name);
                                returnCode = ERROR_QBSETSTATUS;
                            }
                        }
                        else
                        {
                            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "setStatus", "Failed to checkMFAForLoggedInUser.", _trackerId, null, true, this.GetType().Name);
                        }
                    }
                    else
                    {
                        // An incomplete MFA cancels the owed refresh. Example: completionCode 0
                        // gives ERROR_MFANOTCOMPLETE (6), while completionCode 11 is kept as 11.
                        _shouldCallRefresh = false;
                        OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "setStatus", "Failed to setMFAStatusInQB. MFA did not complete.", _trackerId, null, true, this.GetType().Name);
                        if (ERROR_SERVICEERROR == completionCode)
                        {
                            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "setStatus", "Error is returned from service.", _trackerId, null, true, this.GetType().Name);
                        }
                        returnCode = (completionCode == ERROR_NONE) ? ERROR_MFANOTCOMPLETE : completionCode;
                    }
                }
                else
                {
                    returnCode = ERROR_QBDTOIIMFADISABLED;
                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "setStatus",
                       "QBDT OII MFA is disabled.", _trackerId, null, true);
                }
            }
            catch (Exception exc)
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "setStatus", "Exception occured in setStatus", _trackerId, exc.ToString(), true, this.GetType().Name);
                // Any exception in the block above maps to ERROR_SETSTATUSGEN (8).
                returnCode = ERROR_SETSTATUSGEN;
            }

            // Still set only if a refresh was owed and has not succeeded yet. A refresh failure
            // replaces the code only when no earlier error was recorded, so the first error wins.
            if (_shouldCallRefresh)
            {
                int refreshCode = doRefreshSession();
                returnCode = (returnCode == ERROR_NONE) ? refreshCode : returnCode;
            }

            // URLs stored by the hydration request take precedence over the ones passed in, for
            // both failure and success.
            string failureUrl = getFailureRedirectionURL();
            if (string.IsNullOrEmpty(failureUrl))
            {
                failureUrl = failureURLForRedirection;
            }

            string successURL = getSuccessRedirectionURL();
            if (string.IsNullOrEmpty(successURL))
            {
                successURL = inputURLForRedirection;
            }

            // Success returns the plain success URL with no errorCode. Failure goes through
            // createURLWithReturnCode, which again prefers the stored failure URL; example: code 3
            // with a stored failure URL F gives F with errorCode=3.
            resultStatus = (returnCode == ERROR_NONE) ? successURL
                            : createURLWithReturnCode(failureUrl, returnCode);
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "setStatus", "Final redirection to: ", _trackerId, resultStatus, true, this.GetType().Name);
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "setStatus", "OII QBDT MFA Complete.", _trackerId, (returnCode == ERROR_NONE) ? "OII QBDT MFA Succeeded" : "OII QBDT MFA Failed", true, this.GetType().Name);

            return resultStatus;
        }

        /// <summary>
        /// Check the status of OIIMFA in here.
        /// </summary>
        public virtual bool isMFAEnabled()
        {
            return OIIMFAConfig._isOIIMFAEnabled;
        }

        /// <summary>
        /// CEF Browser calls this API with Window Instance Id in the beginning.
        /// </summary>
        public void setBrowserInstance(string browserInstanceId)
        {
            // doRefreshSession and refreshSession pass this id to the MDI refresh, so it needs to
            // be set before they run.
            _browserInstanceId = browserInstanceId;
        }

        /// <summary>
        /// Plugin responsible for either Strictly OII-MFA (eg:CCUI) or MDI+OII-MFA (eg:QBDT)
        /// This may vary from each plugin.
        /// </summary>
        public virtual bool canShareDetails()
        {
            // Default false; the value goes into hydration and into setMFAStatusInQB.
            return false;
        }

        /// <summary>
        /// Cleanup.
        /// </summary>
        public void doMfaCleanup()
        {
            // Completes a refresh still owed from hydration, as when setMFAStatus was not reached
            // or its refreshes failed. Only the persistent session is refreshed here, not the MDI
            // one, and the flag stays set if that refresh fails.
            initializeTrackerId(false);
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "doMfaCleanup", "Entering.", _trackerId);
            try
            {
                if (_shouldCallRefresh)
                {
                    // We should call Refresh. We havent called it yet.
                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "doMfaCleanup", "Continuing with Refresh", _trackerId);
                    OIIPersistentSession persSession = new OIIPersistentSession(_trackerId);
                    _shouldCallRefresh = !persSession.refreshPersistentOIISession();
                }
                else
                {
                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "doMfaCleanup", "Refresh was called earlier.", _trackerId);
                }
            }
            catch (Exception exc)
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "doMfaCleanup",
                      "Exception occured.", _trackerId, exc.ToString(), true);
            }
        }

        public virtual int getPluginType()
        {
            return PLUGIN_TYPE_EXTRINSIC;
        }

        /// <summary>
        /// The URL setters and getters are overridable so a subclass can keep these URLs elsewhere;
        /// every URL choice in this class reads through the getters.
        /// </summary>
        public virtual void setFailureRedirectionURL(string failureRedirectionURL)
        {
            _urlForRedirectionOnFailures = failureRedirectionURL;
        }

        public virtual string getFailureRedirectionURL()
        {
            return _urlForRedirectionOnFailures;
        }

        public virtual void setSuccessRedirectionURL(string successRedirectionURL)
        {
            _urlForRedirectionOnSuccess = successRedirectionURL;
        }

        public virtual string getSuccessRedirectionURL()
        {
            return _urlForRedirectionOnSuccess;
        }

        /// <summary>
        /// URL a plugin wants to show after the pre MFA check.
        /// </summary>
        public virtual string getUrlAfterPreMFACheck()
        {
            return null;
        }

        /// <summary>
        /// return the count of registered phone for this user
        /// </summary>
        /// <returns></returns>
        public int getRegisteredPhoneCount()
        {
            // Passes straight through to FeaturesBridge, with no exception handling.
            return QBProxy.getRegisteredPhoneCount();
        }

        public int getPhoneStatus()
        {
            // Starts at PHONE_STATUS_ERROR, which is what is returned when the native call throws.
            int phoneStatus = PHONE_STATUS_ERROR;
            try
            {
                bool bHasUnverifiedPhones = false;
                int phoneCount = QBProxy.getPhoneStatus(ref bHasUnverifiedPhones);
                // Any unverified phone outweighs the count. Three phones with one unverified give
                // UNVERIFIED_PHONE_PRESENT (1), 2 phones all verified give VERIFIED_PHONE_PRESENT
                // (2), and a count of 0 or less with no unverified flag gives NO_PHONE_PRESENT
                // (0).
                if ((phoneCount > 0) && (bHasUnverifiedPhones == false))
                {
                    phoneStatus = VERIFIED_PHONE_PRESENT;
                }
                else if (bHasUnverifiedPhones == true)
                {
                    phoneStatus = UNVERIFIED_PHONE_PRESENT;
                }
                else
                {
                    phoneStatus = NO_PHONE_PRESENT;
                }

                string msg = String.Format("OIIMFAProvider::getPhoneStatus - {0} Registered Phones returned," +
                    " Unverified Phone Flag is {1}. Phone Status {2}",
                      phoneCount,
                     (bHasUnverifiedPhones) ? "true" : "false",
                        phoneStatus);

                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "getPhoneStatus", msg, null, null, true);
             }
            catch (Exception exp)
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "getPhoneStatus", "Exception in getPhoneStatus; Exception =" + exp.ToString());
            }
            return phoneStatus;
        }

        public string getAuthId()
        {
            // The auth id starts as an empty string and the native bool result is not checked, so
            // whatever the ref argument holds afterwards is returned.
            String authId = String.Empty;
            QBProxy.getAuthId(ref authId);
            return authId;
        }

        /// <summary>
        /// Default false; only the hydration in getHydratedMFAURLWithRedirectionExt reads it.
        /// </summary>
        public virtual bool useRedirectionURLAsThunk()
        {
            return false;
        }

        /// <summary>
        /// The public form always checks phones and discards the counts, returning only the
        /// permission code.
        /// </summary>
        public virtual int checkMFAForLoggedInUser(string trackerId)
        {
            int phoneCount = 0;
            bool unverifiedPhoneExists = false;
            return checkMFAForLoggedInUser(true, ref phoneCount, ref unverifiedPhoneExists, trackerId);
        }

        public bool refreshSession(bool isMFAComplete, string trackerId)
        {
            initializeTrackerFromExternal(trackerId);
            OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "refreshSession",
                  "Refreshing session.", _trackerId);

            // isSuccess starts true, so an incomplete MFA skips the refresh and still returns
            // true; only a failed persistent or MDI refresh returns false. Unlike
            // doRefreshSession, it reports a bool rather than an error code.
            bool isSuccess = true;

            if (isMFAComplete == true)
            {
                OIIPersistentSession persSession = new OIIPersistentSession(_trackerId);
                if (!persSession.refreshPersistentOIISession())
                {
                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "refreshSession",
                        "Failed to Refreshing session.", _trackerId, null, true, this.GetType().Name);
                    isSuccess = false;
                }
                else if (!persSession.refreshMDIOIISession(_browserInstanceId))
                {
                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "refreshSession",
                        "Failed to Refresh MDI sessions.", _trackerId, null, true, this.GetType().Name);
                    isSuccess = false;
                }
                else
                {
                    _shouldCallRefresh = false;
                }
            }
            else
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "refreshSession",
                    "MFA Failed. Not Refreshing session.", _trackerId, null, true, this.GetType().Name);
            }

            return isSuccess;

        }

        protected string removePolicyFromURLForPlugin(string mfaURL, string PID)
        {
            // Returns mfaURL unchanged when the plugin is not collection-only or when anything
            // throws.
            string newMFAURL = mfaURL;
            try
            {
                //Used only by Collection plugins, we remove the MFA Policy from URL so that 
                //only collection TEXT can be shown.
                if (this.isCollectionOnly())
                {
                    OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.INFO, "removePolicyFromURLForPlugin",
                                  "Removing PolicySnippet from MFA URL during collection.", _trackerId);
                    string networkPolicySnippet = OIIMFAConfig.getPolicySnippet();
                    // Removes the configured policy snippet, then adds ICO=1 to the URL-encoded
                    // PID pair. Example: PID abc turns the encoded text PID%3dabc into
                    // PID%3dabc%26ICO%3d1, because HttpUtility.UrlEncode writes lowercase hex.
                    newMFAURL = mfaURL.Replace(networkPolicySnippet, "");
                    StringBuilder policyBuilder = new StringBuilder();
                    policyBuilder.Append("PID=").Append(PID);
                    String urlEncodedPolicySnippet = HttpUtility.UrlEncode(policyBuilder.ToString());
                    policyBuilder.Append("&ICO=1");
                    String urlEncodedPolicySnippetWithIntentToCall = HttpUtility.UrlEncode(policyBuilder.ToString());
                    newMFAURL = newMFAURL.Replace(urlEncodedPolicySnippet, urlEncodedPolicySnippetWithIntentToCall);
                }
            }
            catch (Exception exc)
            {
                OIIMFALogger.LogOIIMFAMessage(OIIMFALogger.MessageType.ERROR, "removePolicyFromURLForPlugin",
                                  "Error occured while Removing PolicySnippet from MFA URL during collection.", _trackerId,
                                  exc.ToString());
            }
            return newMFAURL;
        }

        /// <summary>
        /// Logs a message.
        /// </summary>
        /// <param name="source">Source of the message</param>
        /// <param name="message">Message to be logged</param>
        /// <param name="isError">IS this message an Error?</param>
        /// <param name="logToSplunk">should we log this to Splunk</param>
        public void logMessage(string source, string message, bool isError, bool logToSplunk)
        {
            // An empty source or message is dropped without logging; isError picks ERROR over
            // INFO, and no tracker id is attached.
            if (!string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(message))
            {
                OIIMFALogger.MessageType severity = (isError)? OIIMFALogger.MessageType.ERROR : OIIMFALogger.MessageType.INFO;

                OIIMFALogger.LogOIIMFAMessage(severity, source, message, null, null, logToSplunk == true? true : false);
            }
        }
    }
}
