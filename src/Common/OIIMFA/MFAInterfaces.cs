/*
 * Declares three interfaces and no implementations. One is for a plugin that holds success and
 * failure redirection URLs through get and set pairs. One is for a provider that builds hydrated
 * URLs, checks and revokes tickets, reports phone counts and status, and logs. The third is an
 * internal provider interface for recording MFA status and refreshing a session.
 */
namespace QuickBooks.AppShell.Plugins.Common.OIIMFA
{
    public interface IMFAPlugin
    {
        bool canShareDetails();
        int getPluginType();
        bool useRedirectionURLAsThunk();
        int checkMFAForLoggedInUser(string trackerId);
        bool isMFAEnabled();
        void setFailureRedirectionURL(string failureRedirectionURL);
        string getFailureRedirectionURL();
        void setSuccessRedirectionURL(string successRedirectionURL);
        string getSuccessRedirectionURL();
        string getUrlAfterPreMFACheck();
    }

    public interface IMFAProvider
    {
        string getHydratedMFAURLWithRedirection(string urlForRedirection, string urlForRedirectionOnFailures);
        bool isSteppedUpAlready(string ticket);
        bool revokeElevatedTicket(string ticket);
        void setBrowserInstance(string browserInstanceId);
        int getRegisteredPhoneCount();
        int getPhoneStatus();
        void doMfaCleanup();
        /// <summary>
        /// Takes the same redirection and failure URLs as the hydration methods, plus a hydration
        /// flag and a return code, and returns a string.
        /// </summary>
        string getURLForRedirection(bool isHydrationRequired, string urlForRedirection, string urlForRedirectionOnFailures, int returnCode);
        string getHydratedMFAURLWithRedirectionExt(string urlForRedirection, string urlForRedirectionOnFailures, string configJSON);
        bool isCollectionOnly();
        void logMessage(string source, string message, bool isError, bool logToSplunk);
    }

    public interface IMFAProviderInternal
    {
        /// <summary>
        /// Takes a completion flag, auth id, payload, both redirection URLs, tracker id and
        /// completion code, and returns a string.
        /// </summary>
        string setMFAStatus(bool isMFAComplete, string authId, string payload, string inputURLForRedirection, string failureURLForRedirection, string trackerId, int completionCode);
        string getAuthId();
        bool refreshSession(bool isMFAComplete, string trackerId);
    }
}
