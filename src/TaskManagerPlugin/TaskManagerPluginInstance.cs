/*
 * Fetches the signed-in auth id from the cookies of the browser instance that
 * TaskManagerPluginCallback recorded when its browser context was created.
 */
using System;
using BrowserCore.Interfaces;
using QuickBooks.Browser;
using ManagedCommon.Utils.Tracing;

namespace QuickBooks.AppShell.Plugins.TaskManagerPlugin
{
    public static class TaskManagerPluginInstance
    {
        public static string getAuthID()
        {
            string authID = string.Empty;

            try
            {
                // The qbn.authid cookie is tried first, and qbn.ptc.authid is tried only when the
                // first is blank or whitespace. If both are blank, that value is returned after
                // the error is logged.
                authID = QBBrowser.Instance.getCookieFromBrowser(TaskManagerPluginCallback.browserInstanceId,
                                    "qbn.authid");
                if (String.IsNullOrEmpty(authID) || String.IsNullOrWhiteSpace(authID))
                {
                    //try getting authID from PTC
                    authID = QBBrowser.Instance.getCookieFromBrowser(TaskManagerPluginCallback.browserInstanceId,
                                    "qbn.ptc.authid");
                    if (String.IsNullOrEmpty(authID) || String.IsNullOrWhiteSpace(authID))
                    {
                        TraceMessage.Error("TaskManagerPlugin :: AuthID doesn't exist");
                    }
                }
            }
            catch (Exception e)
            {
                TraceMessage.Error("TaskManagerPlugin::some problem occured while retrieving AuthID" + e.Message);
            }

            // An exception from the first cookie read leaves authID empty; an exception from the
            // fallback read keeps the first, blank value.
            if (authID.Length > 0)
            {
                TraceMessage.Info("TaskManagerPlugin :: Auth ID found and passed to the plugin");
            }

            return authID;

        }
    }
}
