/*
 * Exposes two existing native readers to the page script of PayrollAssistedOnboardingPlugin:
 * payroll subscription info as QBPaySubsInfo and company-file business info as QBBusinessInfo.
 * Both classes are empty, so script sees only the inherited members. The same script names are
 * declared again with other PluginId values in PayrollMoneyMovementV2.cs.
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
using System.Security.Cryptography;
using System.Web;
using System.Windows;
using QuickBooks.AppShell.Plugins.Common;
using BrowserCore;
using QuickBooks.AppShell.Plugins.CEFBrowserPlugin;
using System.Net.NetworkInformation;

namespace QuickBooks.AppShell.Plugins.Payroll
{
    [AppShellJSObject("QBPaySubsInfo", PluginId = "PayrollAssistedOnboardingPlugin")]
    class AssistedOnboardPayrollSubscriptionInfo : QBNativeBridge.DataAccess.PayrollSubscriptionInfo
    {

    }

    [AppShellJSObject("QBBusinessInfo", PluginId = "PayrollAssistedOnboardingPlugin")]
    class AssistedOnboardCompanyFileBussinessInfo : CompanyFileInfoReader
    {

    }
}
