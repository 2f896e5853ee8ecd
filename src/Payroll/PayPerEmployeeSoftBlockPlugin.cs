/*
 * Defines the soft-block PayPerEE modal plugin and the helper that reads its window settings from
 * the PayrollPayPerEmployeeSoftBlock config section. Each property getter asks the helper on every
 * read and falls back to a built-in default when the lookup throws or returns nothing. The
 * write-only Context property stores into the PayPerEmployeeContext singleton shared with the
 * other PayPerEE plugins. PayPerEESoftBlockBridge and its prefs object carry this plugin's id.
 */
using System;
using System.Data;


using QBBizObjects.Utils;
using ROAHelper.Utils;
using ROAHelper.Model;

using ManagedCommon.Utils.Tracing;
using ManagedCommon.Utils;

using ManagedConfigEngine;

using QuickBooks.AppShell.Plugins.Common;
using QuickBooks.AppShell.Plugins.Payroll;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    public static class PayPerEmployeeSoftBlockDCEHelper
    {
        public const string ITEM_PLUGINURL = "PluginURL";
        public const string ITEM_PLUGINTITLE = "PluginTitle";
        public const string ITEM_PLUGINWIDTH = "Width";
        public const string ITEM_PLUGINHEIGHT = "Height";
        public const string ITEM_PLUGINMINWIDTH = "MinWidth";
        public const string ITEM_PLUGINMINHEIGHT = "MinHeight";
        /// <summary>
        /// Only this section name separates the helper from the other PayPerEE helpers, which use
        /// the same item keys.
        /// </summary>
        private static string SECTION_NAME = "PayrollPayPerEmployeeSoftBlock";
        /// <summary>
        /// Gives the configured value when it is non-empty; a thrown lookup, a null or an empty
        /// string all give defaultValue instead.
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
                TraceMessage.Error("PayPerEmployeeSoftBlockDCEHelper::getFromConfigOrUseDefault() Exception occurred. Value=" + ex.Message);
            }
            if (String.IsNullOrEmpty(itemValue))
            {
                itemValue = defaultValue;
            }
            return itemValue;
        }
    }
    /// <summary>
    /// This plugin id matches the PluginId on PayPerEESoftBlockBridge and
    /// PayPerEESoftBlockPrefsBizObject.
    /// </summary>
    [AppShellPlugin("PayPerEmployeeSoftBlockPlugin", "", "MODAL", "NONE", BringMDIWindowToTop = "True", IsWindowResizable = "True",
    WindowEnableMaximizeButton = "True")]
    public class PayPerEmployeeSoftBlockPlugin
    {

        /// <summary>
        /// Nothing is cached in this class; each read of a property performs a fresh lookup through
        /// the helper.
        /// </summary>
        public string Url
        {
            get
            {
                return PayPerEmployeeSoftBlockDCEHelper.getFromConfigOrUseDefault(PayPerEmployeeSoftBlockDCEHelper.ITEM_PLUGINURL, "https://download.example/QBDTPayroll/PayPerEE/PayPerEESoftBlock.htm");
            }
        }

        public string WindowTitle
        {
            get
            {
                return PayPerEmployeeSoftBlockDCEHelper.getFromConfigOrUseDefault(PayPerEmployeeSoftBlockDCEHelper.ITEM_PLUGINTITLE, "Accept new terms");
            }
        }

        public string Width
        {
            get
            {
                // The default width and minimum width are both 1095, and the default height and
                // minimum height are both 660.
                return PayPerEmployeeSoftBlockDCEHelper.getFromConfigOrUseDefault(PayPerEmployeeSoftBlockDCEHelper.ITEM_PLUGINWIDTH, "1095");
            }
        }

        public string Height
        {
            get
            {
                return PayPerEmployeeSoftBlockDCEHelper.getFromConfigOrUseDefault(PayPerEmployeeSoftBlockDCEHelper.ITEM_PLUGINHEIGHT, "660");
            }
        }

        public string MinWidth
        {
            get
            {
                return PayPerEmployeeSoftBlockDCEHelper.getFromConfigOrUseDefault(PayPerEmployeeSoftBlockDCEHelper.ITEM_PLUGINMINWIDTH, "1095");
            }
        }
        
        public string MinHeight
        {
            get
            {
                return PayPerEmployeeSoftBlockDCEHelper.getFromConfigOrUseDefault(PayPerEmployeeSoftBlockDCEHelper.ITEM_PLUGINMINHEIGHT, "660");
            }
        }

        /// <summary>
        /// Set Context - These values would be constructed outside plugin and passed in.
        /// </summary>
        public string Context
        {
            set
            {
                // Shares one field with the other three PayPerEE plugins' Context setters, so the
                // last one set wins; src and payrollLK are not changed here.
                PayPerEmployeeContext.Instance.setContext(value);
            }
        }
    }
}
