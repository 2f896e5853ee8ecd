/*
 * Runs the on-demand login and hydration for one browser instance on that browser control's
 * dispatcher thread and reports the outcome as a bool.
 */
using System;
using ManagedCommon.Utils.Tracing;
using QuickBooks.Browser;
using System.Windows.Controls;

namespace QuickBooks.AppShell.Plugins.Common
{
    public class QBDTLogin
    {
        public Boolean doQBDTLogin(string browserInstanceId, string message)
        {
            // Starts true, but every failure path sets false; on success the hydration call's
            // result is returned.
            bool retValue = true;
            try
            {
                TraceMessage.Info(string.Format("Received Request to perform Ondemand Login and Hydration for InstanceId={0}",browserInstanceId));

                if (string.IsNullOrEmpty(browserInstanceId))
                {
                    TraceMessage.Error("Browser InstanceId is mandatory parameter for on demand login and hydration");
                    retValue = false;
                }
                else
                {
                    var usercontrol = QBBrowser.Instance.GetBrowserControl(browserInstanceId);
                    if (usercontrol != null)
                    {
                        // Invoke waits for the delegate, so retValue holds the hydration result
                        // before the method continues. An exception inside the delegate propagates
                        // to the catch below and yields false.
                        usercontrol.Dispatcher.Invoke(new Action(() =>
                        {
                            // The instance id is passed as both of the first two arguments.
                            retValue = QBBrowser.Instance.doQBDTODHydration(browserInstanceId, browserInstanceId, QuickBooks.Browser.MessageType.EVENT_ONDEMAND_LOGINANDHYDRATE,message);
                        }));
                    }
                    else
                    {
                        TraceMessage.Error("Usercontrol NOT found with specified browserid");
                        retValue = false;
                    }
                }
            }
            catch(Exception ex)
            {
                TraceMessage.Error(string.Format("Failed to execute ondemand login and hydrate for InstanceId={0}, Exception={1}", browserInstanceId, ex.ToString()));
                retValue = false;
            }
            TraceMessage.Info("Leaving doQBDTLogin");
            return retValue;
        }
    }
}
