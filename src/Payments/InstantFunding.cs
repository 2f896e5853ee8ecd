/*
 * Exposes objects to an instant-funding page, each bound to the InstantFundingPlugin id. These are
 * a hostWindow whose title and close calls do nothing, and three empty subclasses that publish
 * shared payment business objects under the names given in their attributes.
 */
using System.Security.Cryptography;
using System.Windows;
using BrowserCore.Interfaces;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using Microsoft.Win32;
using QBBizObjects.BizInterOps.Payments;
using Newtonsoft.Json;

namespace QuickBooks.AppShell.Plugins.Payments
{
    [AppShellJSObject("hostWindow", PluginId = "InstantFundingPlugin")]
    class BrowserWindowInstantFunding
    {
        /// <summary>
        /// Both methods ignore the call, so the page's title and close requests have no effect
        /// here.
        /// </summary>
        public void setWindowTitle(string title)
        {
        }

        public void closeWindow()
        {
        }
    }

    [AppShellJSObject("InstantFundingObject", PluginId = "InstantFundingPlugin")]
    class InstantFundingObject : QBBizObjects.BizInterOps.Payments.InstantFunding
    {
    }

    [AppShellJSObject("AuthenticateFromQBDT", PluginId = "InstantFundingPlugin")]
    class AuthenticateFromQBDTInstantFunding : QBBizObjects.BizInterOps.Payments.AuthenticateFromQBDT
    {
    }

    [AppShellJSObject("PaymentsCompanyInfo", PluginId = "InstantFundingPlugin")]
    class PaymentsCompanyInfoInstantFunding : QBBizObjects.BizInterOps.Payments.PaymentsCompanyInfo
    {
    }

}
