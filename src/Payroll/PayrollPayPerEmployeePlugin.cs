
/*
 * Defines the base PayPerEE modal plugin. Each window property is read through
 * PayPerEmployeeDCEHelper from the PayrollPayPerEmployee config section, with a built-in default
 * as fallback. The write-only Context property stores its value in the shared
 * PayPerEmployeeContext singleton.
 */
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
    /// <summary>
    /// This plugin id matches the PluginId on PayPerEEBridge and PayPerEEPrefsBizObject.
    /// </summary>
    [AppShellPlugin("PayrollPayPerEmployeePlugin", "", "MODAL", "NONE", BringMDIWindowToTop = "True", IsWindowResizable = "True",
    WindowEnableMaximizeButton = "True")]
    public class PayrollPayPerEmployeePlugin
    {

        public string Url
        {
            get
            {
                // Recomputed on each read; an empty or failing lookup returns the built-in page
                // address.
                return PayPerEmployeeDCEHelper.getFromConfigOrUseDefault(PayPerEmployeeDCEHelper.ITEM_PLUGINURL, "https://download.example/QBDTPayroll/PayPerEE/PayPerEE.htm");
            }
        }

        public string WindowTitle
        {
            get
            {
                return PayPerEmployeeDCEHelper.getFromConfigOrUseDefault(PayPerEmployeeDCEHelper.ITEM_PLUGINTITLE, "Accept new terms");
            }
        }

        public string Width
        {
            get
            {
                // The default width and minimum width are both 1095, and the default height and
                // minimum height are both 660.
                return PayPerEmployeeDCEHelper.getFromConfigOrUseDefault(PayPerEmployeeDCEHelper.ITEM_PLUGINWIDTH, "1095");
            }
        }

        public string Height
        {
            get
            {
                return PayPerEmployeeDCEHelper.getFromConfigOrUseDefault(PayPerEmployeeDCEHelper.ITEM_PLUGINHEIGHT, "660");
            }
        }

        public string MinWidth
        {
            get
            {
                return PayPerEmployeeDCEHelper.getFromConfigOrUseDefault(PayPerEmployeeDCEHelper.ITEM_PLUGINMINWIDTH, "1095");
            }
        }

        public string MinHeight
        {
            get
            {
                return PayPerEmployeeDCEHelper.getFromConfigOrUseDefault(PayPerEmployeeDCEHelper.ITEM_PLUGINMINHEIGHT, "660");
            }
        }

        /// <summary>
        /// Set Context - These values would be constructed outside plugin and passed in.
        /// </summary>
        public string Context
        {
            set
            {
                // Overwrites any context set by the post-expiration, soft-block or hard-block
                // plugin, since all four share one field.
                PayPerEmployeeContext.Instance.setContext(value);
            }
        }
    }
}
