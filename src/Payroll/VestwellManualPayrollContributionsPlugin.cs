/*
 * Defines a modal plugin for manual payroll contributions whose window properties come from its
 * own config section, with built-in defaults as fallback. Unlike the PayPerEE plugins it has no
 * Context setter, so it never writes to the shared PayPerEmployeeContext.
 */
using System;

using ManagedConfigEngine;
using ManagedCommon.Utils.Tracing;
using ROAHelper.Model;
using QuickBooks.Browser;
using QBNativeBridge.DataAccess;
using ROAHelper.Utils;
using QuickBooks.AppShell.Plugins.CEFBrowserPlugin;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    public static class VestwellManualPayrollContributionsDCEHelper
    {
        public const string ItemPluginUrl = "PluginURL";
        public const string ItemPluginTitle = "PluginTitle";
        public const string ItemPluginWidth = "Width";
        public const string ItemPluginHeight = "Height";
        public const string ItemPluginMinWidth = "MinWidth";
        public const string ItemPluginMinHeight = "MinHeight";
        private static readonly string SectionName = "VestwellManualPayrollContributions";

        /// <summary>
        /// Same rule as the PayPerEE helpers: a thrown lookup, a null or an empty string gives
        /// defaultValue, and a value made only of whitespace passes through.
        /// </summary>
        public static string GetFromConfigOrUseDefault(string item, string defaultValue)
        {
            var itemValue = string.Empty;
            try
            {
                itemValue = ManagedConfigEngine.ConfigEngine.Instance.GetValue(SectionName, item);
            }
            catch (Exception ex)
            {
                TraceMessage.Error($"VestwellManualPayrollContributionsDCEHelper::GetFromConfigOrUseDefault Exception: {ex.Message}");
            }
            if (string.IsNullOrEmpty(itemValue))
            {
                itemValue = defaultValue;
            }
            return itemValue;
        }
    }

    /// <summary>
    /// This plugin id matches the PluginId on the bridge and prefs objects declared for it in
    /// VestwellManualPayrollBridge.cs.
    /// </summary>
    [AppShellPlugin("VestwellManualPayrollContributionsPlugin", "", "MODAL", "NONE", BringMDIWindowToTop = "True", IsWindowResizable = "True",
        WindowEnableMaximizeButton = "True")]
    public class VestwellManualPayrollContributionsPlugin
    {
        /// <summary>
        /// Each property is expression-bodied, so every read re-runs the config lookup; nothing is
        /// cached.
        /// </summary>
        public string Url => VestwellManualPayrollContributionsDCEHelper.GetFromConfigOrUseDefault(
            VestwellManualPayrollContributionsDCEHelper.ItemPluginUrl,
            "https://download.example/QBDTPayroll/VestWell/VestWellManualContributions.html");

        public string WindowTitle =>
            VestwellManualPayrollContributionsDCEHelper.GetFromConfigOrUseDefault(
                VestwellManualPayrollContributionsDCEHelper.ItemPluginTitle, "QuickBooks Payroll");

        /// <summary>
        /// The default size of 700 by 600 equals the default minimum size below.
        /// </summary>
        public string Width => VestwellManualPayrollContributionsDCEHelper.GetFromConfigOrUseDefault(
            VestwellManualPayrollContributionsDCEHelper.ItemPluginWidth, "700");

        public string Height => VestwellManualPayrollContributionsDCEHelper.GetFromConfigOrUseDefault(
            VestwellManualPayrollContributionsDCEHelper.ItemPluginHeight, "600");

        public string MinWidth => VestwellManualPayrollContributionsDCEHelper.GetFromConfigOrUseDefault(
            VestwellManualPayrollContributionsDCEHelper.ItemPluginMinWidth, "700");

        public string MinHeight => VestwellManualPayrollContributionsDCEHelper.GetFromConfigOrUseDefault(
            VestwellManualPayrollContributionsDCEHelper.ItemPluginMinHeight, "600");
    }
}
