/*
 * Holds the process-wide PayPerEmployeeContext singleton, along with the config helper for the
 * base PayPerEE plugin's section. The PayPerEE plugins write their context into the singleton.
 * CampsUtils and LToSBridge read src and payrollLK from it when they build CAMPS URLs. The helper
 * follows the same rule as the other PayPerEE helpers (look the value up, else use the default)
 * and differs only in its section name.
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
using System.Data;
using System.Security.Cryptography;
using System.Web;
using System.Windows;
using QuickBooks.AppShell.Plugins.Common;
using BrowserCore;
using QuickBooks.AppShell.Plugins.CEFBrowserPlugin;
using System.Net.NetworkInformation;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    /// <summary>
    /// Singleton class to hold custom context for this plugin
    /// </summary>
    public class PayPerEmployeeContext
    {
        /// <summary>
        /// The private constructor below keeps other code from creating a second instance, so every
        /// reader and writer shares this one.
        /// </summary>
        public static PayPerEmployeeContext Instance = new PayPerEmployeeContext();
        /// <summary>
        /// Null until some plugin's Context setter runs, and null again after resetContext.
        /// </summary>
        private String context = null;
        /// <summary>
        /// These default to empty rather than null. A URL built before setSource or setPayrollLK is
        /// called still gets the src and payrollLK keys, just with empty values.
        /// </summary>
        private String src = "";
        private String payrollLK = "";

        private PayPerEmployeeContext()
        {
        }

        public void setContext(String Context)
        {
            context = Context;
        }

        public String getContext()
        {
            return context;
        }

        /// <summary>
        /// Clears only the context; src and payrollLK keep their last values.
        /// </summary>
        public void resetContext()
        {
            context = null;
        }

        public void setSource(String s)
        {
            src = s;
        }

        public void setPayrollLK(String k)
        {
            payrollLK = k;
        }

        public String getSource()
        {
            return src;
        }

        public String getPayrollLK()
        {
            return payrollLK;
        }
    }

    public static class PayPerEmployeeDCEHelper
    {
        public const string ITEM_PLUGINURL = "PluginURL";
        public const string ITEM_PLUGINTITLE = "PluginTitle";
        public const string ITEM_PLUGINWIDTH = "Width";
        public const string ITEM_PLUGINHEIGHT = "Height";
        public const string ITEM_PLUGINMINWIDTH = "MinWidth";
        public const string ITEM_PLUGINMINHEIGHT = "MinHeight";
        /// <summary>
        /// This section name is the only thing that separates this helper from the post-expiration,
        /// soft-block and hard-block helpers.
        /// </summary>
        private static string SECTION_NAME = "PayrollPayPerEmployee";
        /// <summary>
        /// Gives defaultValue when the lookup throws (the exception is traced), returns null or
        /// returns an empty string.
        /// </summary>
        public static string getFromConfigOrUseDefault(String item, String defaultValue)
        {
            String itemValue = String.Empty;
            try
            {
                itemValue = ManagedConfigEngine.ConfigEngine.Instance.GetValue(SECTION_NAME, item);
            }
            catch (Exception ex)
            {
                TraceMessage.Error("PayPerEmployeeDCEHelper::getFromConfigOrUseDefault() Exception occurred. Value=" + ex.Message);
            }
            if (String.IsNullOrEmpty(itemValue))
            {
                itemValue = defaultValue;
            }
            return itemValue;
        }
    }
}
