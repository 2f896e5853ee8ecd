/*
 * Gives the manual payroll contributions plugin's page a subscription-info bridge and a
 * preferences object. The bridge adds a logToSplunk method that forwards to the native generic
 * event tracker with no exception handling.
 */
using System;
using QuickBooks.AppShell.Plugins.CEFBrowserPlugin;
using ROAHelper.Utils;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    [AppShellJSObject("VestwellManualPayrollBridge", PluginId = "VestwellManualPayrollContributionsPlugin")]
    class VestwellManualPayrollBridge : QBNativeBridge.DataAccess.PayrollSubscriptionInfo
    {
        public void logToSplunk(String message)
        {
            FEATURESBRIDGE.TrackPayrollGenericEvent(message);
        }
    }

    [AppShellJSObject("VestwellManualPayrollPrefsBizObject", PluginId = "VestwellManualPayrollContributionsPlugin")]
    class VestwellManualPayrollPrefsBizObject : PrefsBizObject{ }
}
