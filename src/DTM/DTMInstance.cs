/*
 * Reads a session ticket and auth id from the embedded browser's cookies for the DTM plugin's
 * browser instance, then returns them with fixed prefixes through ref parameters. The static URL
 * and AccessPoint fields hold the last values written by DTMPlugin when it builds its page URL, so
 * they stay at their initial values until that runs.
 */
using ManagedCommon.Utils.Tracing;
using System;

namespace QuickBooks.AppShell.Plugins.DTM
{
    public static class DTMInstance
    {
        public static string URL = null;
        public static string AccessPoint = string.Empty;

        public static bool getCookie(ref string tkt, ref string id)
        {
            bool flag = true;
            try
            {
                string ticket = Browser.QBBrowser.Instance.getCookieFromBrowser(DTMPluginCallback.browserInstanceId, DTMConsts.ProdTicketName);
                string authId = Browser.QBBrowser.Instance.getCookieFromBrowser(DTMPluginCallback.browserInstanceId, DTMConsts.ProdAuthIDName);
                // The production cookie pair is used only if both values are non-blank; otherwise
                // both are re-read from the E2E cookie names, so the two results always come from
                // the same pair.
                if (String.IsNullOrEmpty(authId) || String.IsNullOrEmpty(ticket) || String.IsNullOrWhiteSpace(authId) || String.IsNullOrWhiteSpace(ticket))
                {
                    ticket = Browser.QBBrowser.Instance.getCookieFromBrowser(DTMPluginCallback.browserInstanceId, DTMConsts.E2ETicketName);
                    authId = Browser.QBBrowser.Instance.getCookieFromBrowser(DTMPluginCallback.browserInstanceId, DTMConsts.E2EAuthIDName);
                    if (String.IsNullOrEmpty(authId) || String.IsNullOrEmpty(ticket) || String.IsNullOrWhiteSpace(authId) || String.IsNullOrWhiteSpace(ticket))
                    {
                        TraceMessage.Error("DesktopMigration::Error - MethodName=getCookie, Severe_Error=True, Error_Message=DTM:: No info present");
                        flag = false;
                    }
                }
                // On failure tkt and id are left untouched, so callers must check the returned
                // flag; an exception from a browser lookup also yields false.
                if (flag)
                {
                    tkt = DTMConsts.IamTicket + ticket;
                    id = DTMConsts.IamAuthID + authId;
                }

            }
            catch (Exception e)
            {
                TraceMessage.Error("DesktopMigration::Error - MethodName=getCookie, Severe_Error=True, Error_Message=DTM::some problem occured while retriving reqd info!! Exception:" + e.Message);
                flag = false;
            }
            return flag;
        }
    }
}
