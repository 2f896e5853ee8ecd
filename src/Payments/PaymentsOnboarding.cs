/*
 * Supports an onboarding page. The callback records the browser instance id in a static field when
 * the browser creates its context, and the QBDTPaymentsOnboarding object returns that id to the
 * page through getBrowserInstanceID. The field is shared by every instance, so a later context
 * replaces the earlier id, and the page gets an empty string before any context exists. All other
 * browser events are ignored.
 */
using System;
using System.Security.Cryptography;
using System.Windows;
using BrowserCore.Interfaces;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using Microsoft.Win32;
using QBBizObjects.BizInterOps.Payments;

namespace QuickBooks.AppShell.Plugins.Payments
{
    [AppShellCallback("PaymentsOnboardingPlugin")]
    public class PaymentsOnboardingCallback : BrowserCore.Interfaces.IBrowserCallback
    {
        public bool canDownload(IBrowserDownloadItem browserDownloadItem, out IBrowserDownload browserDownload)
        {
            browserDownload = null;
            return false;
        }

        /// <summary>
        /// Static so that the separately created PaymentsOnboarding object can read it without
        /// holding a reference to the callback instance.
        /// </summary>
        public static string browserInstanceId = String.Empty;

        public void onBrowserContextCreated(string bIId)
        {
            browserInstanceId = bIId;
        }

        public void onBrowserTitleChanged(ref string browserTitle)
        {
        }

        public void onClose()
        {
        }

        public void onPageLoaded()
        {
        }

        public bool onBeforeNavigate(string url, ref string redirected)
        {
            return false;
        }

        public void onPageLoadError(string error, string url)
        {
        }

        public void onPageLoading()
        {
        }

        public void onPagePopUp(string url, bool isModalWindow)
        {
        }

        public void ProcessCustomQBCommand(string url, string qbCmd, bool bModalWindow)
        {
        }

        public void SetConfiguration(System.Dynamic.ExpandoObject _eo)
        {
            ;
        }

        public System.Dynamic.ExpandoObject GetConfiguration()
        {
            return null;
        }
    }
    

    [AppShellJSObject("QBDTPaymentsOnboarding", PluginId = "PaymentsOnboardingPlugin")]
    class PaymentsOnboarding : QBBizObjects.BizInterOps.Payments.PaymentsOnboarding
    {
        /// <summary>
        /// Reads the static field at call time, so it returns the id of the most recently created
        /// browser context.
        /// </summary>
        public string getBrowserInstanceID()
        {
            return PaymentsOnboardingCallback.browserInstanceId;
        }
    }

    [AppShellJSObject("QBPreference", PluginId = "PaymentsOnboardingPlugin")]
    class QBPreference : QBBizObjects.BizInterOps.Payments.QBPreference
    {
    }

    [AppShellJSObject("QBDTLogin", PluginId = "PaymentsOnboardingPlugin")]
    class PaymentsQBDTLogin : QuickBooks.AppShell.Plugins.Common.QBDTLogin
    {
    }
}
