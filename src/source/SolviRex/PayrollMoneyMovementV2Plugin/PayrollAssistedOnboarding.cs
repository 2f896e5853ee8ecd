using AppShellCore;
using ManagedSyncManagerUtils;
using ManagedCommon.Utils;
using ManagedCommon.Utils.AppPath;
using ManagedCommon.Utils.Tracing;
using Microsoft.CSharp;
using Microsoft.Win32;
using ManagedConfigEngine;
using Newtonsoft.Json;
using QBBizObjects.BizInterOps;
using QBBizObjects.BizInterOps.Payments;
using QBBizObjects.UIAgents;
using QBBizObjects.Utils;
using QBBizObjects.Utils.Payments;
using QBBrowserCore;
using QBBrowser;
using QuickBooks.Payroll.QBLicense;
using QBNativeBridge.DataAccess;
using ROAHelper.Model;
using ROAHelper.Utils;
using ROAHelper.Utils.FeaturesBridge;
using System.Security.Cryptography;
using System.Web;
using System.Windows;
using QuickBooks.AppShell.Plugins.Common;
using CampServicePluginCommon;
using BrowserCore;
using ConfigEngine;
using QuickBooks.AppShell.Plugins.CEFBrowserPlugin;
using QuickBooks.Payroll.DataAccess.Bridge;
using LeftNavigationPane.Appcenter;
using QuickBooksCustomUI.EmployeeInfoHub;
using System.Net.NetworkInformation;
using QBBusinessLogic;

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
