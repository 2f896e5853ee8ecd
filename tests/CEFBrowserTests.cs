using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using AppShellHost;
using BrowserCore.Interfaces;
using QuickBooks.AppShell.Plugins.Common;
using StandIns;
using Xunit;

namespace Tests
{
    /// <summary>The QB Browser (CEFBrowserPlugin): its window, callback and JS objects.</summary>
    public class CEFBrowserTests
    {
        [Fact]
        public void WindowReadsEachPropertyFromContextOverItsDefault()
        {
            StandInSettings.Write(string.Empty);
            PluginWindow window = PluginWindow.Open("CEFBrowserPlugin", "{\"Url\":\"https://pay.test/a\",\"WindowTitle\":\"Deposits\",\"center\":\"1\",\"PassSessionContext\":\"y\"}");
            Assert.Equal("https://pay.test/a", window.Settings["Url"]);
            Assert.Equal("Deposits", window.Settings["WindowTitle"]);
            Assert.Equal("1", window.Settings["Center"]);
            Assert.Equal("y", window.Settings["PassSessionContext"]);
            Assert.Equal("1200", window.Settings["Width"]);
            Assert.Equal("MDI", window.Settings["WindowType"]);

            foreach (string context in new[] { "{not json", null })
            {
                var defaults = PluginWindow.Open("CEFBrowserPlugin", context).Settings;
                Assert.Equal("https://shell.example/", defaults["Url"]);
                Assert.Equal("QB Browser", defaults["WindowTitle"]);
                Assert.Equal("n", defaults["PassSessionContext"]);
                Assert.Equal("", defaults["Center"]);
            }
        }

        [Fact]
        public void BootstrapJSNamesOnlyRegisteredJSObjects()
        {
            StandInSettings.Write(string.Empty);
            PluginWindow window = PluginWindow.Open("CEFBrowserPlugin");
            var named = Regex.Matches(window.Settings["BootstrapJS"], @"(?:return|=)\s+(ActiveX\w+);").Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToList();
            Assert.Equal(8, named.Count);
            Assert.All(named, name => Assert.Contains(name, window.JSObjects.Keys));
        }

        [Fact]
        public void CallbackForwardsToFeaturesBridgeAndAcceptsDownloads()
        {
            StandInSettings.Write("[QBBrowser]\nNativeCallbackID=cb-77\n[FeaturesBridge]\nProcessCustomBrowserCommand=1\n");
            PluginWindow window = PluginWindow.Open("CEFBrowserPlugin");

            window.Callback.ProcessCustomQBCommand("https://pay.test/", "qbw:openform?type=invoice", true);
            Assert.Contains("FeaturesBridge: ProcessCustomBrowserCommand qbw:openform?type=invoice modal", StandIn.Records);

            Assert.True(window.Download("https://files.test/receipts.csv", out IBrowserDownload download));
            Assert.Equal("", download.DownloadFilePath);
            Assert.False(download.SilentDownloadEnable);
        }

        [Fact]
        public void BrowserEventsTakeTheNativeAnswerBack()
        {
            StandInSettings.Write("[FeaturesBridge]\nBrowserEventForwarder.5.Data={\"browserTitle\":\"Deposits - QB\"}\n" +
                "BrowserEventForwarder.8=2\nBrowserEventForwarder.8.Data=https://shell.example/moved\n");

            string title = "{\"browserTitle\":\"Deposits\"}";
            NativeCallbackForwarder.CallNativeBrowserProc(NativeCallbackForwarder.BrowserEventCode.EV_ON_BROWSER_TITLE_CHANGE, ref title, "cb-77");
            Assert.Equal("{\"browserTitle\":\"Deposits - QB\"}", title);
            Assert.Contains("FeaturesBridge: BrowserEventForwarder 5 cb-77 {\"browserTitle\":\"Deposits\"}", StandIn.Records);

            string url = "https://shell.example/start";
            Assert.Equal(NativeCallbackForwarder.NativeCallbackReturnCode.RET_SHUTDOWN,
                NativeCallbackForwarder.CallNativeBrowserProc(NativeCallbackForwarder.BrowserEventCode.EV_BEFORE_NAVIGATE, ref url, "cb-77"));
            Assert.Equal("https://shell.example/moved", url);

            string none = "page";
            NativeCallbackForwarder.CallNativeBrowserProc(NativeCallbackForwarder.BrowserEventCode.EV_ON_PAGE_LOAD, ref none, "cb-77");
            Assert.Equal("page", none);
        }

        [Fact]
        public void PreferenceObjectsAnswerFromQuickBooksAndRecordWrites()
        {
            StandInSettings.Write("[ProxyToQb]\nGetIsInventoryEnabled=1\nGetSBSSettingsUrl.MAS.SignupURL=https://mas.test/signup\n" +
                "isComponentMaximized.home.payments=0\n[ACE]\nQBOL_ENABLED=1\nServiceEnv=PROD\n[Facts]\nEditionCode=PRO\n[UserPreferences]\nLastTab=deposits\n");
            PluginWindow window = PluginWindow.Open("CEFBrowserPlugin");

            foreach (string name in new[] { "ActiveXPrefsBizObject", "ActiveXPrefsBizObjectV2" })
            {
                Assert.Equal(true, window.Call(name, "get_InventoryEnabled"));
                Assert.Equal(false, window.Call(name, "get_SalesTaxEnabled"));
                Assert.Equal(0L, window.Call(name, "get_PayrollState"));
                Assert.Equal("https://mas.test/signup", window.Call(name, "get_MASSignUpUrl"));
            }

            Assert.Equal(false, window.Call("ActiveXPrefsBizObject", "IsComponentMaximized", "home", "payments"));
            Assert.Equal(true, window.Call("ActiveXPrefsBizObject", "IsComponentMaximized", "home", "reports"));
            Assert.Equal(true, window.Call("ActiveXPrefsBizObject", "QBOL", "QBOL_ENABLED"));
            Assert.Equal("PRO", window.Call("ActiveXPrefsBizObject", "GetFactValue", "EditionCode"));
            Assert.Equal("deposits", window.Call("ActiveXPrefsBizObject", "GetUserPreference", "LastTab"));
            window.Call("ActiveXPrefsBizObject", "SetUserPreference", "LastTab", "sales");
            Assert.Contains("QuickBooks: SetUserPreferences LastTab=sales", StandIn.Records);

            Assert.Equal("PROD", window.Call("PrefsBizObject", "getACEValue", "ServiceEnv"));
            Assert.Equal("deposits", window.Call("PrefsBizObject", "getUserPreference", "LastTab"));
            window.Call("PrefsBizObject", "componentIsMaximized", "home", "payments", "true");
            Assert.Contains("QuickBooks: ComponentIsMaximized home payments True", StandIn.Records);

            // V2 hands its calls to the browser's dispatcher: no browser control here, so the page gets the empty answer
            Assert.Equal("", window.Call("ActiveXPrefsBizObjectV2", "GetACEValue", window.BrowserId, "ServiceEnv"));

            // XML files are read from the program's own folder only
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "qbdt-prefs-test.xml"), "<prefs><tab>deposits</tab></prefs>");
            File.WriteAllText(Path.Combine(Path.GetTempPath(), "qbdt-prefs-test.xml"), "<prefs><tab>sales</tab></prefs>");
            Assert.Equal("<prefs><tab>deposits</tab></prefs>", window.Call("ActiveXPrefsBizObject", "getXMLString", "qbdt-prefs-test.xml"));
            Assert.Equal("", window.Call("ActiveXPrefsBizObject", "getXMLString", Path.Combine(Path.GetTempPath(), "qbdt-prefs-test.xml")));
        }

        [Fact]
        public void HostLogicObjectsReachQuickBooksAndRefusePayments()
        {
            StandInSettings.Write("[TDTBizLogic]\nGetQBUserData.email=owner@shop.test\nCreateTxns={\"created\":1}\n" +
                "[NAuthBizLogic]\nCompanyName=Rock Castle\nIsAdmin=1\n[PaymentsOnboarding]\nserviceName=QBPayments\n");
            PluginWindow window = PluginWindow.Open("CEFBrowserPlugin");
            Assert.Subset(window.JSObjects.Keys.ToHashSet(), new[] { "ActiveXQBSDKBizObject", "ActiveXAppParametersBizObject", "ActiveXCCTransaction" }.ToHashSet());

            Assert.Equal("owner@shop.test", window.Call("ActiveXTDTBizObject", "GetQBUserData", "email"));
            Assert.Equal("{\"created\":1}", window.Call("TDTBizObject", "CreateTxns", "<txns/>", "true"));
            Assert.Contains("QuickBooks: TDTBizLogic.CreateTxns <txns/> True", StandIn.Records);
            window.Call("TDTBizObject", "OpenTxnForm", "Invoice", "42-1");
            Assert.Contains("QuickBooks: TDTBizLogic.OpenTxnForm Invoice 42-1", StandIn.Records);
            Assert.Equal("", window.Call("TDTBizObject", "GetCardBasedToken", "h", "b"));

            Assert.Equal("", window.Call("ActiveXTDTBizObject", "GetPaymentIdentityStatus"));

            Assert.Equal("Rock Castle", window.Call("ActiveXNAuthBizObject", "get_CompanyName"));
            Assert.Equal("Rock Castle", window.Call("NAuthBizObject", "companyName"));
            Assert.Equal(true, window.Call("NAuthBizObject", "isAdmin"));
            Assert.Equal("QBPayments", window.Call("ActiveXWindowExternal", "GetValueByKey", "serviceName"));
        }

        [Fact]
        public void CustomerAndItemLookUpsAnswerFromQuickBooks()
        {
            StandInSettings.Write("[ProxyToQb]\nSearchCustomerName.Ac.5.True=[{\"name\":\"Acme\"}]\nGetCustomerInfo.Acme={\"name\":\"Acme\"}\n" +
                "GetAllQBCustomerNames.0.2=[\"Acme\",\"Beta\"]\nSearchQBLineItemName.Cons.10=[{\"item\":\"Consulting\"}]\n");

            PluginWindow links = PluginWindow.Open("PaymentLinksPlugin");
            Assert.Equal("[{\"name\":\"Acme\"}]", links.Call("QBDTCustomer", "searchCustomerName", "Ac", "5", "true"));
            Assert.Equal("{\"name\":\"Acme\"}", links.Call("QBDTCustomer", "getCustomerInfo", "Acme"));

            PluginWindow browser = PluginWindow.Open("CEFBrowserPlugin");
            Assert.Equal(3, browser.Call("QBCustomer", "getObjectVersionMajor"));
            Assert.Equal("[\"Acme\",\"Beta\"]", browser.Call("QBCustomer", "GetAllQBCustomerNames", browser.BrowserId, "0", "2"));
            Assert.Equal("[{\"item\":\"Consulting\"}]", browser.Call("QBLineItem", "SearchQBLineItemName", "Cons", "10", browser.BrowserId));

            // creating a customer goes through the browser's dispatcher: no browser control here, nothing reaches QuickBooks
            Assert.Equal("", browser.Call("QBCustomer", "createCustomer", browser.BrowserId, "{\"name\":\"New\"}"));
            Assert.DoesNotContain(StandIn.Records, r => r.Contains("CreateCustomer"));
        }
    }

    /// <summary>The Payments windows: Url and window settings from Context, the configuration and DCE.</summary>
    public class PaymentsWindowTests
    {
        [Fact]
        public void PaymentLinksAndLoginUrlsComeFromConfigOrTheirDefaults()
        {
            StandInSettings.Write(string.Empty);
            Assert.Equal("https://paymentslogin.example/j/qbn/auth/employee?url=https://paymentlinks.example/paymentrequests?appSource=qbdt",
                PluginWindow.Open("PaymentLinksPlugin").Settings["Url"]);
            var login = PluginWindow.Open("PaymentsLoginPlugin").Settings;
            Assert.Equal("https://paymentslogin.example/j/qbactivate/loginActivateEntry?serviceid=1002&oauthEnabled=TRUE", login["Url"]);
            Assert.Equal("MODAL", login["WindowType"]);

            StandInSettings.Write("[DCE:dtAppShell]\npayAuthUrl=https://auth.pay.test/employee\n[CloudConfig]\nPAYMENTS_LOGIN_URL=https://login.pay.test/entry\n");
            var links = PluginWindow.Open("PaymentLinksPlugin", "{\"url\":\"https://links.pay.test/r?id=7\",\"title\":\"Links\",\"windowtype\":\"MODAL\"}").Settings;
            Assert.Equal("https://auth.pay.test/employee?url=https%3a%2f%2flinks.pay.test%2fr%3fid%3d7", links["Url"]);
            Assert.Equal("Links", links["WindowTitle"]);
            Assert.Equal("MODAL", links["WindowType"]);
            login = PluginWindow.Open("PaymentsLoginPlugin", "{\"allowMove\":1,\"title\":\"Sign in\"}").Settings;
            Assert.Equal("https://login.pay.test/entry?serviceid=1002&oauthEnabled=TRUE", login["Url"]);
            Assert.Equal("Modal", login["WindowType"]);
            Assert.Equal("Sign in", login["WindowTitle"]);
        }

        [Fact]
        public void InstantFundingOpensTheAccessPointWithTheBase64Query()
        {
            StandInSettings.Write("[DCE:INSTANTFUNDING]\ncdnLink=https://cdn.pay.test/access_point.html\nInstantFundingPlugin={\"width\":\"280\"}\n" +
                "[ProxyToQb]\nAuthId=9130354321\nIsUserMasterAdmin=1\n");
            var window = PluginWindow.Open("InstantFundingPlugin", "{\"source\":\"invoice\",\"guid\":\"G-1\"}").Settings;
            string prefix = "https://paymentslogin.example/j/qbn/auth/employee?url=";
            Assert.StartsWith(prefix + "https%3a%2f%2fcdn.pay.test%2faccess_point.html%3f", window["Url"]);
            string accessPoint = Uri.UnescapeDataString(window["Url"].Substring(prefix.Length));
            Assert.Equal("realmId=9130354321&userPersona=MMa&source=invoice&guid=G-1",
                Encoding.UTF8.GetString(Convert.FromBase64String(accessPoint.Substring("https://cdn.pay.test/access_point.html?".Length))));
            Assert.Equal("280", window["Width"]);
            Assert.Equal("Callout", window["WindowType"]);
            Assert.Equal("14407", window["CalloutControlId"]);

            StandInSettings.Write("[ProxyToQb]\nIsUserMasterAdmin=1\n");
            window = PluginWindow.Open("InstantFundingPlugin").Settings;
            accessPoint = Uri.UnescapeDataString(window["Url"].Substring(prefix.Length));
            Assert.Equal("realmId=&userPersona=NA&source=receivePayments&guid=",
                Encoding.UTF8.GetString(Convert.FromBase64String(accessPoint.Substring("https://download.example/instantFunding/prd/Page/access_point.html?".Length))));

            Assert.Equal("https://paymentslogin.example/j/qbn/auth/employee?url=https%3a%2f%2fif.pay.test%2fx%3fa%3d1",
                PluginWindow.Open("InstantFundingPlugin", "{\"url\":\"https://if.pay.test/x?a=1\",\"WindowType\":\"Modal\"}").Settings["Url"]);
        }

        [Fact]
        public void ECheckAndAccountCenterTakeUrlAndTypeFromContext()
        {
            StandInSettings.Write(string.Empty);
            var echeck = PluginWindow.Open("ECheckPluginV2", "{\"url\":\"receipt?id=7\",\"title\":\"E-Check 7\"}").Settings;
            Assert.Equal("https://echeck-app.example/app/receipt?id=7", echeck["Url"]);
            Assert.Equal("Callout", echeck["WindowType"]);
            Assert.Equal("E-Check 7", echeck["WindowTitle"]);
            var center = PluginWindow.Open("AccountCenterPlugin", "{\"url\":\"https://center.pay.test/\"}").Settings;
            Assert.Equal("https://center.pay.test/", center["Url"]);
            Assert.Equal("MDI", center["WindowType"]);

            StandInSettings.Write("[DCE:eCheckWidgetV2]\nappShellBaseUrl=https://echeck.pay.test/app/\n");
            echeck = PluginWindow.Open("ECheckPluginV2", "{\"url\":\"receipt\",\"allowMove\":1}").Settings;
            Assert.Equal("https://echeck.pay.test/app/receipt", echeck["Url"]);
            Assert.Equal("Modal", echeck["WindowType"]);
            Assert.Equal("Modal", PluginWindow.Open("AccountCenterPlugin", "{\"allowMove\":1}").Settings["WindowType"]);
        }

        [Fact]
        public void PaymentsOnboardingSizeAndCloseMessageFollowPreROAV3()
        {
            StandInSettings.Write(string.Empty);
            PluginWindow window = PluginWindow.Open("PaymentsOnboardingPlugin", "{\"url\":\"https://onboard.pay.test/\"}");
            Assert.Equal("https://onboard.pay.test/", window.Settings["Url"]);
            Assert.Equal("1210", window.Settings["MinWidth"]);
            Assert.Equal("780", window.Settings["MinHeight"]);
            Assert.Equal("https://download.example/oii/RFA/RFAPreROA.html", window.Settings["RFAPreRoaUrl"]);
            Assert.StartsWith("Intuit Account setup for <Bold>company_name<Bold> is pending.", window.Settings["UserMsgOnPreClose"]);
            Assert.Equal(window.BrowserId, window.Call("QBDTPaymentsOnboarding", "getBrowserInstanceID"));

            StandInSettings.Write("[DCE:PaymentsTron]\nUserMsgOnPreClose=Setup pending\n");
            Assert.Equal("Setup pending", PluginWindow.Open("PaymentsOnboardingPlugin").Settings["UserMsgOnPreClose"]);

            StandInSettings.Write("[DCE:PaymentsTron]\nIsPreROAV3Enabled=FALSE\nUserMsgOnPreClose=Setup pending\n");
            var settings = PluginWindow.Open("PaymentsOnboardingPlugin").Settings;
            Assert.Equal("400", settings["MinWidth"]);
            Assert.Equal("300", settings["MinHeight"]);
            Assert.Equal("false", settings["ShowPreCloseMsg"]);
            Assert.Equal("", settings["UserMsgOnPreClose"]);
        }
    }
}
