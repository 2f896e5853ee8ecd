/*
 * Supplies the address for a plugin window whose size and behaviour are set in the class
 * attribute, and lets a configuration value replace the built-in address. The Url getter asks the
 * static helper, which reads the plugin's config section and falls back to the default when the
 * value is empty or the read throws.
 */
using System;
using ManagedCommon.Utils.Tracing;
using QuickBooks.AppShell.Plugins.Common;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    public static class BenefitsCenterlPluginConfigHelper
    {
        /// <summary>
        /// Reads the key from the PayrollBenefitsCenterPlugin section. A null or empty value and
        /// any exception all yield defaultValue, so the result is empty only when defaultValue is.
        /// </summary>
        public static string GetINIDCEValue(string section, string defaultValue)
        {
            try
            {
                string value = ConfigHelper.GetConfigValue("PayrollBenefitsCenterPlugin", section);
                return String.IsNullOrEmpty(value) ? defaultValue : value;
            }
            catch (Exception e)
            {
                TraceMessage.Error("BenefitsCenterlPluginConfigHelper: Error while GetValueFromDCE for " + section + ": " + e.Message);
            }
            return defaultValue;
        }
    }

    [AppShellPlugin("PayrollBenefitsCenterPlugin", "https://qbdt-payroll-benefits.app.example/qbdt-payroll-benefit/benefits-center",
        "MDI", "None",
        Width = "1200",
        Height = "808",
        MinHeight = "400",
        MinWidth = "600",
        BringMDIWindowToTop = "True",
        IsWindowResizable = "False",
        CalloutControlId = "14352",
        HapId = "article000008")]
    class PayrollBenefitsCenterPlugin
    {
        /// <summary>
        /// Returns the URL that the tab pane will navigate to
        /// </summary>
        public string Url
        {
            get
            {
                return BenefitsCenterlPluginConfigHelper.GetINIDCEValue("URL",
                    "https://qbdt-payroll-benefits.app.example/qbdt-payroll-benefit/benefits-center");
            }
        }
    }
}
