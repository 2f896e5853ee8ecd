/*
 * Publishes payment login, company, onboarding-status and several browser-plugin business objects
 * to a login page, each registered for PaymentsLoginPlugin. None of the classes adds members; each
 * inherits its behavior unchanged. Unlike the other payment files, these attributes pass the
 * plugin and object names as two positional arguments rather than through PluginId.
 */
using System.Security.Cryptography;
using System.Windows;
using BrowserCore.Interfaces;
using ManagedCommon.Utils;
using ManagedCommon.Utils.Tracing;
using Microsoft.Win32;
using QBBizObjects.BizInterOps.Payments;
using Newtonsoft.Json;
using System.Web;
using System.Web.Script.Serialization;
using QuickBooks.AppShell.Plugins.CEFBrowserPlugin;
using Newtonsoft.Json.Linq;

namespace QuickBooks.AppShell.Plugins.Payments
{
    [AppShellJSObject("PaymentsLoginPlugin", "AuthenticateFromQBDT")]
    class PaymentsLoginAuthenticateFromQBDT : QBBizObjects.BizInterOps.Payments.AuthenticateFromQBDT
    {
    }

    [AppShellJSObject("PaymentsLoginPlugin", "PaymentsCompanyInfo")]
    class PaymentsLoginCompanyInfo : QBBizObjects.BizInterOps.Payments.PaymentsCompanyInfo
    {
    }

    /// <summary>
    /// The page sees the onboarding object under the name ActiveXServiceSignupStatus.
    /// </summary>
    [AppShellJSObject("PaymentsLoginPlugin", "ActiveXServiceSignupStatus")]
    class PaymentsLoginServiceSignupStatus : QBBizObjects.BizInterOps.Payments.PaymentsOnboarding
    {
    }

    /// <summary>
    /// These public classes reuse their base classes' simple names, so each base is written fully
    /// qualified; an unqualified name would resolve to the class being declared.
    /// </summary>
    [AppShellJSObject("PaymentsLoginPlugin", "ActiveXTDTBizObject")]
    public class ActiveXTDTBizObject : QuickBooks.AppShell.Plugins.CEFBrowserPlugin.ActiveXTDTBizObject
    {
    }

    [AppShellJSObject("PaymentsLoginPlugin", "ActiveXNAuthBizObject")]
    public class ActiveXNAuthBizObject : QuickBooks.AppShell.Plugins.CEFBrowserPlugin.ActiveXNAuthBizObject
    {
    }

    [AppShellJSObject("PaymentsLoginPlugin", "ActiveXPrefsBizObject")]
    public class ActiveXPrefsBizObject : QuickBooks.AppShell.Plugins.CEFBrowserPlugin.ActiveXPrefsBizObject
    {
    }

    [AppShellJSObject("PaymentsLoginPlugin", "NAuthBizObject")]
    public class NAuthBizObject : QuickBooks.AppShell.Plugins.CEFBrowserPlugin.NAuthBizObject
    {
    }

    [AppShellJSObject("PaymentsLoginPlugin", "PrefsBizObject")]
    public class PrefsBizObject : QuickBooks.AppShell.Plugins.CEFBrowserPlugin.PrefsBizObject
    {
    }
}
