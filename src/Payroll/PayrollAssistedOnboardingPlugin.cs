/*
 * Describes the assisted-payroll window. Its address comes from the AssistURL configuration value,
 * with the attribute's address as the fallback, and the Context string is appended to it
 * unchanged.
 */
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using BrowserCore.Interfaces;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    [AppShellPlugin("PayrollAssistedOnboardingPlugin"
                , "https://payroll-app.example/app/qbdt-payroll-tron/assistedOnboard"
                , "Modal"
                , "None"
                , WindowTitle = "Assisted Payroll"
                , Height = "800"
                , Width = "1000"
                , MinHeight = "400"
                , MinWidth = "400"
                , BringMDIWindowToTop = "False"
                , IsWindowResizable = "True"
                , CalloutControlId = "14352"
                , HapId = "article000008"
    )]


    class PayrollAssistedOnboardingPlugin
    {
        public string Context { set; get; }

        public string Url
        {
            get
            {
                string onboardURL = PayrollPluginConfigHelper.GetDCEValue("AssistURL", "https://payroll-app.example/app/qbdt-payroll-tron/assistedOnboard");
                // Context must be set before Url is read, since a null Context throws here. An
                // empty Context leaves the address bare; text such as "?a=1" is appended exactly
                // as given.
                if (Context.Length > 0)
                {
                    onboardURL += Context;
                }
                return onboardURL;            
            }
        }
      }

}
