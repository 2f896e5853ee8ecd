/*
 * Binds native data-access and payments objects to script names for three plugins:
 * PayrollMoneyMovementV2Plugin, PayrollBenefitsCenterPlugin and PayrollMTLAddressV2Plugin. Most
 * classes are empty subclasses that exist only to carry the AppShellJSObject attribute.
 * MoneyMovementV2 and MTLAddressV2 get the same six script names (QBPaySubsInfo, QBUserInfo,
 * QBBusinessInfo, QBAccountsInfo, QBPrefInfo and QBAuthID) through separate classes.
 * PaymentsOnboarding adds a constructor step, and both auth-ID classes delegate to
 * PayrollPluginInstance.getAuthID.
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
    /// Shares its name with its base, so the base is written with its full namespace; an
    /// unqualified name inside this namespace would refer to this class itself.
    /// </summary>
    [AppShellJSObject("QBPaySubsInfo", PluginId = "PayrollMoneyMovementV2Plugin")]
    class PayrollSubscriptionInfo : QBNativeBridge.DataAccess.PayrollSubscriptionInfo
    {

    }

    [AppShellJSObject("QBUserInfo", PluginId = "PayrollMoneyMovementV2Plugin")]
    class CompanyFileUserInfo : QBNativeBridge.DataAccess.CompanyFileUserInfo
    {

    }

    [AppShellJSObject("QBBusinessInfo", PluginId = "PayrollMoneyMovementV2Plugin")]
    class CompanyFileBussinessInfo : CompanyFileInfoReader
    {

    }

    [AppShellJSObject("QBAccountsInfo", PluginId = "PayrollMoneyMovementV2Plugin")]
    class CompanyFileAccountsInfo : QBNativeBridge.DataAccess.CompanyFileAccountsInfo
    {

    }

    [AppShellJSObject("QBDTPaymentsOnboarding", PluginId = "PayrollMoneyMovementV2Plugin")]
    class PaymentsOnboarding : QBBizObjects.BizInterOps.Payments.PaymentsOnboarding
    {
        /// <summary>
        /// Each construction runs the base constructor first and then calls InitMainThreadHandle,
        /// with no arguments, on a fresh QBPaymentsModule. The call therefore repeats for every
        /// PaymentsOnboarding instance.
        /// </summary>
        public PaymentsOnboarding() : base()
        {
            new QBBizObjects.Utils.Payments.QBPaymentsModule().call_PaymentIdentityManagerMethod("InitMainThreadHandle", null);
        }
    }

    [AppShellJSObject("QBPreference", PluginId = "PayrollMoneyMovementV2Plugin")]
    class QBPreference : QBBizObjects.BizInterOps.Payments.QBPreference
    {
    }

    [AppShellJSObject("QBAuthID", PluginId = "PayrollMoneyMovementV2Plugin")]
    class QBAuthInfo
    {
        public string getAuthID()
        {
            String authID = string.Empty;
            // The value comes from browser cookies read by PayrollPluginInstance.getAuthID, so the
            // empty initial value is always replaced by that result.
            authID = PayrollPluginInstance.getAuthID();

            return authID;
        }
    }
    /// <summary>
    /// These two belong to PayrollBenefitsCenterPlugin and use GL-prefixed script names.
    /// </summary>
    [AppShellJSObject("GLPrefsBizObject", PluginId = "PayrollBenefitsCenterPlugin")]
    class GuidelinePrefsBizObject : PrefsBizObject { }

    [AppShellJSObject("GLQBBusinessInfo", PluginId = "PayrollBenefitsCenterPlugin")]
    class GuidelineCompanyFileBussinessInfo : CompanyFileInfoReader { }
    
    [AppShellJSObject("QBPrefInfo", PluginId = "PayrollMoneyMovementV2Plugin")]
    class CompanyFilePrefInfo : QBNativeBridge.DataAccess.CompanyFilePrefInfo { }
    
    /// <summary>
    /// From here the same set is registered again for PayrollMTLAddressV2Plugin; the C# class names
    /// must differ even though the script names repeat.
    /// </summary>
    [AppShellJSObject("QBPaySubsInfo", PluginId = "PayrollMTLAddressV2Plugin")]
    class QBPayrollSubscriptionInfo : QBNativeBridge.DataAccess.PayrollSubscriptionInfo { }

    [AppShellJSObject("QBUserInfo", PluginId = "PayrollMTLAddressV2Plugin")]
    class QBCompanyFileUserInfo : QBNativeBridge.DataAccess.CompanyFileUserInfo { }

    [AppShellJSObject("QBBusinessInfo", PluginId = "PayrollMTLAddressV2Plugin")]
    class QBCompanyFileBussinessInfo : CompanyFileInfoReader { }

    [AppShellJSObject("QBAccountsInfo", PluginId = "PayrollMTLAddressV2Plugin")]
    class QBCompanyFileAccountsInfo : QBNativeBridge.DataAccess.CompanyFileAccountsInfo { }

    [AppShellJSObject("QBPrefInfo", PluginId = "PayrollMTLAddressV2Plugin")]
    class QBCompanyFilePrefInfo : QBNativeBridge.DataAccess.CompanyFilePrefInfo { }

    [AppShellJSObject("QBAuthID", PluginId = "PayrollMTLAddressV2Plugin")]
    class QBAuthIDInfo
    {
        public string getAuthID()
        {
            String authID = string.Empty;
            // Same delegation as QBAuthInfo.getAuthID, so both plugins read the same cookies from
            // the same browser instance.
            authID = PayrollPluginInstance.getAuthID();
            return authID;
        }
    }
}
