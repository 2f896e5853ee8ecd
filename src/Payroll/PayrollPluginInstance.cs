/*
 * Reads the payroll auth ID for the money-movement and MTL address bridges from browser cookies,
 * and provides a small config lookup helper. getAuthID tries one cookie name first, tries a second
 * when the first is blank, and traces when neither yields a value.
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
using System;
using System.Security.Cryptography;
using System.Web;
using System.Windows;
using QuickBooks.AppShell.Plugins.Common;
using BrowserCore;
using QuickBooks.AppShell.Plugins.CEFBrowserPlugin;
using System.Net.NetworkInformation;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    public static class PayrollPluginConfigHelper
    {
        /// <summary>
        /// The plugin name is fixed to PayrollMoneyMovementV2Plugin, so section acts as the item
        /// key within that plugin's config. A null or empty value, or a thrown lookup, gives
        /// defaultValue.
        /// </summary>
        public static string GetDCEValue(String section, String defaultValue)
        {
            try
            {
                String val = ConfigHelper.GetValueFromDCE("PayrollMoneyMovementV2Plugin", section);
                return String.IsNullOrEmpty(val) ? defaultValue : val;
            }
            catch (Exception e)
            {
                TraceMessage.Error("PayrollMoneyMovementV2Plugin: Error while GetValueFromDCE for " + section + ": " + e.Message);
            }
            return defaultValue;
        }
    }
    public static class PayrollPluginInstance
    {
        public static string getAuthID()
        {
            String authID = string.Empty;
            try
            {
                String onboardPayrollURLPROD = PayrollPluginConfigHelper.GetDCEValue("URL", "https://qbdt-payroll-tron.app.example/app/qbdt-payroll-tron/onboard");
                // Reads from the browser instance whose id PayrollPluginCallback.browserInstanceId
                // holds at the moment of the call.
                authID = QuickBooks.Browser.QBBrowser.Instance.getCookieFromBrowser(PayrollPluginCallback.browserInstanceId, "qbn.authid");

                // A value made only of whitespace counts as missing and triggers the fallback
                // cookie.
                if (string.IsNullOrEmpty(authID) || string.IsNullOrWhiteSpace(authID))
                {
                    String onboardPayrollURLE2E = PayrollPluginConfigHelper.GetDCEValue("URL", "https://qbdt-payroll-tron-e2e.app.example/app/qbdt-payroll-tron/onboard");
                    // Only the cookie name changes for the second attempt; the browser instance is
                    // the same.
                    authID = QuickBooks.Browser.QBBrowser.Instance.getCookieFromBrowser(PayrollPluginCallback.browserInstanceId, "qbn.ptc.authid");
                    if (string.IsNullOrEmpty(authID) || string.IsNullOrWhiteSpace(authID))
                    {
                        TraceMessage.Error("PayrollMonetMovement:: AuthID Doesnot Exist");
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception, authID keeps whatever it held before the failing step.
                TraceMessage.Error("PayrollMonetMovement::some problem occured while retriving AuthID"+ ex.Message);
            }
            if(authID.Length > 0)
            {
                // Only the fact that an ID was found is traced; the ID itself is not written to
                // the log.
                TraceMessage.Info("PayrollMonetMovement :: Auth ID found and passed to the plugin");
            }
            return authID;
        }
    }
}
