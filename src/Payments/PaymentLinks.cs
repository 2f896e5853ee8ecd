/*
 * Publishes four shared business objects to a payment-links page under the JavaScript names in
 * their attributes, all bound to the PaymentLinksPlugin id. The classes add no members, so their
 * behavior comes entirely from their base classes.
 */
using System.Security.Cryptography;
using System.Windows;
using BrowserCore.Interfaces;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using Microsoft.Win32;
using QBBizObjects.BizInterOps.Payments;

namespace QuickBooks.AppShell.Plugins.Payments
{
    [AppShellJSObject("AuthenticateFromQBDT", PluginId = "PaymentLinksPlugin")]
    class PaymentLinksAuthenticateFromQBDT : QBBizObjects.BizInterOps.Payments.AuthenticateFromQBDT
    {
    }

    [AppShellJSObject("PaymentsCompanyInfo", PluginId = "PaymentLinksPlugin")]
    class PaymentLinksCompanyInfo : QBBizObjects.BizInterOps.Payments.PaymentsCompanyInfo
    {
    }

    /// <summary>
    /// QBCustomer is named unqualified and resolves through the using directives above.
    /// </summary>
    [AppShellJSObject("QBDTCustomer", PluginId = "PaymentLinksPlugin")]
    class QBCustomerBridge : QBCustomer
    {
    }

    [AppShellJSObject("QBPreference", PluginId = "PaymentLinksPlugin")]
    class PaymentLinksQBPreference : QBBizObjects.BizInterOps.Payments.QBPreference
    {
    }
}
