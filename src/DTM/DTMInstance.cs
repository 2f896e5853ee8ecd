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
                string ticket = Browser.QBBrowser.Instance.getCookieFromBrowser(DTMPluginCallback.browserInstanceId, "qbn.ticket");
                string authId = Browser.QBBrowser.Instance.getCookieFromBrowser(DTMPluginCallback.browserInstanceId, "qbn.authid");
                if (String.IsNullOrEmpty(authId) || String.IsNullOrEmpty(ticket) || String.IsNullOrWhiteSpace(authId) || String.IsNullOrWhiteSpace(ticket))
                {
                    ticket = Browser.QBBrowser.Instance.getCookieFromBrowser(DTMPluginCallback.browserInstanceId, "qbn.ptc.ticket");
                    authId = Browser.QBBrowser.Instance.getCookieFromBrowser(DTMPluginCallback.browserInstanceId, "qbn.ptc.authid");
                    if (String.IsNullOrEmpty(authId) || String.IsNullOrEmpty(ticket) || String.IsNullOrWhiteSpace(authId) || String.IsNullOrWhiteSpace(ticket))
                    {
                        TraceMessage.Error("DesktopMigration::Error - MethodName=getCookie, Severe_Error=True, Error_Message=DTM:: No info present");
                        flag = false;
                    }
                }
                if (flag)
                {
                    tkt = "x_intuit_ticket=" + ticket;
                    id = "x_intuit_authid=" + authId;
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
