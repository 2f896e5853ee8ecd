/*
 * Declares the Intercompany Transactions plugin window through the AppShellPlugin attribute and
 * supplies its start URL. Url resolves the address on every read through GetMultiEntityURL. That
 * method prefers the "MultiEntity"/"URL" value read via GetValueFromDCE and falls back to the
 * built-in constant when the value is empty or reading it throws.
 */
using QuickBooks.AppShell.Plugins.Common;
using System;

namespace QuickBooks.AppShell.Plugins.MultiEntityPlugin
{
    [AppShellPlugin(
    "MultiEntityPlugin",
    "",
    "MDI",
    "QBDT_OII",
    WindowTitle = "Intercompany Transactions",
    Width = "1200",
    Height = "770",
    BringMDIWindowToTop = "true",
    IsWindowResizable = "False",
    CalloutControlId = "14352",
    AuthRealmRequired = "True",
    HapId = "",
    MinHeight = "770",
    MinWidth = "1200")]
    internal class MultiEntityPlugin
    {
        public const string multiEntityURL = "https://qbdt-multi-entity.app.intuit.com/qbdt-multi-entity-plugin/multientity?appSource=qbdt";

        public string Url
        {
            get
            {
                return GetMultiEntityURL();
            }

        }

        public string GetMultiEntityURL()
        {
            try
            {
                // This local shadows the class constant only inside the try block; the return
                // after the catch refers to the constant again.
                string multiEntityURL = ConfigHelper.GetValueFromDCE("MultiEntity", "URL");
                if (!String.IsNullOrEmpty(multiEntityURL))
                {
                    return multiEntityURL;
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error(String.Format("MULTIENTITY_ERROR::GetMultiEntityURL: Exception Occurred while retriving data from DCE!! Message: {0}", ex.Message));
            }
            return multiEntityURL;
        }
    }
}
