using System;
using AppShellHost;
using QuickBooks.AppShell.Plugins.Payroll;
using StandIns;
using Xunit;

namespace Tests
{
    public class PayrollTests
    {
        private const string Camps = "[DCE:CampsCefBrowser]\nCAMPS_URL=https://camps.test/app/index.html\n[QBInformation]\nLicenseKey=1234-5678-9012-345\n";

        [Fact]
        public void MoneyMovementWindowFollowsAssistedPayrollAndKeepsTheBrowserForTheAuthId()
        {
            StandInSettings.Write("[ACE]\nPayroll.Assisted=1\n[DCE:PayrollMoneyMovementV2Plugin]\nURL=https://payroll.test/onboard\n" +
                "[Cookies]\nqbn.authid=9130355097612345\n");
            PluginWindow window = PluginWindow.Open("PayrollMoneyMovementV2Plugin", "?showPayrollConfirmationPreROA=true");

            Assert.Equal("https://payroll.test/onboard?showPayrollConfirmationPreROA=true", window.Settings["Url"]);
            Assert.Equal("PayrollMoneyMovementV2PluginAssistedSAA", window.Settings["PluginId"]);
            Assert.Equal("PayrollACTAssistedSAA", window.Settings["RFAPointOfNeed"]);
            Assert.Equal("Assisted Payroll", window.Settings["WindowTitle"]);
            Assert.Equal(window.BrowserId, PayrollPluginCallback.browserInstanceId);
            Assert.Equal(new[] { "QBPaySubsInfo", "QBUserInfo", "QBBusinessInfo", "QBAccountsInfo", "QBDTPaymentsOnboarding", "QBPreference", "QBAuthID", "QBPrefInfo" },
                window.JSObjects.Keys);
            Assert.Equal("9130355097612345", window.Call("QBAuthID", "getAuthID"));
        }

        [Fact]
        public void MoneyMovementBranchesOnAssistedPayrollAndTheAuthIdFallsBackToThePtcCookie()
        {
            StandInSettings.Write("[Cookies]\nqbn.ptc.authid=5550001\n");
            PluginWindow window = PluginWindow.Open("PayrollMoneyMovementV2Plugin", "?showPayrollConfirmationPreROA=true");
            Assert.Equal("PayrollMoneyMovementV2Plugin", window.Settings["PluginId"]);
            Assert.Equal("PayrollACTDD", window.Settings["RFAPointOfNeed"]);
            Assert.Equal("QuickBooks Payroll", window.Settings["WindowTitle"]);
            Assert.Equal("5550001", window.Call("QBAuthID", "getAuthID"));

            StandInSettings.Write("[ACE]\nPayroll.Assisted=1\n");
            window = PluginWindow.Open("PayrollMoneyMovementV2Plugin");
            Assert.Equal("PayrollMoneyMovementV2PluginAssisted", window.Settings["PluginId"]);
            Assert.Equal("PayrollACTAssisted", window.Settings["RFAPointOfNeed"]);
            Assert.Equal("", window.Call("QBAuthID", "getAuthID"));
        }

        [Fact]
        public void OnboardingBenefitsEquifaxAndVestwellWindowsTakeTheirUrlFromConfigAndContext()
        {
            StandInSettings.Write("[DCE:PayrollMoneyMovementV2Plugin]\nAssistURL=https://payroll.test/assisted\n" +
                "[INI:PayrollBenefitsCenterPlugin]\nURL=https://benefits.test/center\n" +
                "[DCE:PayrollEquifaxConsentPlugin]\nURL=https://equifax.test/consent\nWindowWidth=950\n" +
                "[DCE:VestwellManualPayrollContributions]\nPluginURL=https://vestwell.test/manual\nHeight=640\n");

            Assert.Equal("https://payroll.test/assisted?realm=42", PluginWindow.Open("PayrollAssistedOnboardingPlugin", "?realm=42").Settings["Url"]);
            Assert.Equal("https://benefits.test/center", PluginWindow.Open("PayrollBenefitsCenterPlugin").Settings["Url"]);
            PluginWindow equifax = PluginWindow.Open("PayrollEquifaxConsentPlugin", "?src=pr");
            Assert.Equal("https://equifax.test/consent?src=pr", equifax.Settings["Url"]);
            Assert.Equal("950", equifax.Settings["Width"]);
            Assert.Equal("720", equifax.Settings["Height"]);
            PluginWindow vestwell = PluginWindow.Open("VestwellManualPayrollContributionsPlugin");
            Assert.Equal("https://vestwell.test/manual", vestwell.Settings["Url"]);
            Assert.Equal("640", vestwell.Settings["Height"]);
            Assert.Equal("700", vestwell.Settings["Width"]);
        }

        [Fact]
        public void GuidelineWindowOpensTheOAuthUrlAndItsCallbackUpdatesTheRealm()
        {
            StandInSettings.Write("[ACE]\nPayroll.GuidelineStatus=2\nPayroll.StandardorEnhanced=1\n[ProxyToQb]\nIUSRealmId=4620816365\n" +
                "[DCE:PayrollHcmOiiLoginPlugin]\nclientid=Q0test\nRfaPointOfNeed=PayrollHcmTest\n");
            PluginWindow window = PluginWindow.Open("PayrollHcmOiiLoginPlugin");

            string url = window.Settings["Url"];
            Assert.StartsWith("https://appcenter.example/app/connect/oauth2?client_id=Q0test&redirect_uri=" +
                Uri.EscapeDataString("https://my.guideline.com/api/v1/oauth/quickbooks_desktop/sso_redirect?intent=manage_plan") +
                "&response_type=code&scope=com.intuit.quickbooks.desktop.global&state=", url);
            Assert.True(Guid.TryParse(url.Substring(url.IndexOf("&state=") + 7, 36), out _));
            Assert.EndsWith("&realm_id=4620816365", url);
            Assert.Equal("PayrollHcmTest", window.Settings["RFAPointOfNeed"]);
            Assert.Equal("False", window.Settings["RFAShowEducationPopUp"]);

            Assert.Contains("QuickBooks: ExecQBCommand qbw:guideline_ews_soap_request?request=updateRealm", StandIn.Records);
            Assert.Contains("FeaturesBridge: TrackPayrollGenericEvent EVENT=GUIDELINE,ACTION=ON_LOAD_URL,PARAMS=ACCESS_POINT_NAME=GUIDELINE;URL=" + url +
                ";REALM=4620816365;SUBSCRIPTION_TYPE=DIY;DDSTATUS=FALSE;", StandIn.Records);
            Assert.DoesNotContain(StandIn.Records, r => r.Contains("enableWorkforce"));
            window.Close();
            Assert.Contains("FeaturesBridge: UpdateProspectStatus", StandIn.Records);
        }

        [Theory]
        [InlineData("0", "sso_redirect%3Fintent%3Dnew_prospect&")]
        [InlineData("4", "sso_redirect%3Fintent%3Dplan_setup&")]
        [InlineData("3", "sso_redirect%3F&")]
        public void GuidelineIntentFollowsTheGuidelineStatus(string status, string intent)
        {
            StandInSettings.Write("[ACE]\nPayroll.GuidelineStatus=" + status + "\n");
            Assert.Contains(intent, PluginWindow.Open("PayrollHcmOiiLoginPlugin").Settings["Url"]);
        }

        [Fact]
        public void GuidelineApprovalPageEnablesWorkforceUnlessDoneOrAssisted()
        {
            const string Page = "[INI:PayrollHcmOiiLoginPlugin]\nURL=https://payroll.test/onboard/approval/complete\n";
            StandInSettings.Write(Page + "[Preferences]\nisRealmUpdatedInPSP=TRUE\nHCM_PROSPECT_CREATED=T\n");
            PluginWindow.Open("PayrollHcmOiiLoginPlugin").Close();
            Assert.Contains("QuickBooks: ExecQBCommand qbw:guideline_ews_soap_request?request=enableWorkforce", StandIn.Records);
            Assert.DoesNotContain(StandIn.Records, r => r.Contains("updateRealm") || r.Contains("UpdateProspectStatus"));

            StandInSettings.Write(Page + "[Preferences]\nisWorkforceEnabledInPSP=true\n");
            PluginWindow.Open("PayrollHcmOiiLoginPlugin");
            Assert.DoesNotContain(StandIn.Records, r => r.Contains("enableWorkforce"));

            StandInSettings.Write(Page + "[ACE]\nPayroll.Assisted=1\n");
            PluginWindow.Open("PayrollHcmOiiLoginPlugin");
            Assert.DoesNotContain(StandIn.Records, r => r.Contains("enableWorkforce"));
            Assert.Contains(StandIn.Records, r => r.Contains("SUBSCRIPTION_TYPE=ASSISTED;"));

            StandInSettings.Write("[DCE:Guideline]\nApprovalCompleteUrl=/done\n");
            PluginWindow.Open("PayrollHcmOiiLoginPlugin");
            Assert.DoesNotContain(StandIn.Records, r => r.Contains("enableWorkforce"));
        }

        [Fact]
        public void PayPerEmployeeWindowsAndTheirBridges()
        {
            StandInSettings.Write(Camps + "[DCE:PayrollPayPerEmployeeSoftBlock]\nPluginURL=https://ppe.test/soft\n" +
                "[FeaturesBridge]\ngetPayrollSubEndDate=12/31/2026\n[ProxyToQb]\nCompanyName=Rock Castle Construction\n");
            Assert.Equal("https://download.example/QBDTPayroll/PayPerEE/PayPerEE.htm", PluginWindow.Open("PayrollPayPerEmployeePlugin", "{}").Settings["Url"]);
            Assert.Equal("https://download.example/QBDTPayroll/PayPerEE/PostRenewalHardBlock.htm", PluginWindow.Open("PayPerEmployeeHardBlockPlugin", "{}").Settings["Url"]);
            Assert.Equal("592", PluginWindow.Open("PayPerEmployeePostExpirationPlugin", "{}").Settings["Height"]);
            PluginWindow window = PluginWindow.Open("PayPerEmployeeSoftBlockPlugin", "{}");
            Assert.Equal("https://ppe.test/soft", window.Settings["Url"]);

            Assert.Equal("https://camps.test/app/index.html?LK=123456789012345&src=&payrollLK=", window.Call("PayPerEESoftBlockBridge", "getCampsURL"));
            Assert.Equal("12/31/2026", window.Call("PayPerEESoftBlockBridge", "getSubsEndDate"));
            Assert.Equal("Rock Castle Construction", window.Call("PayPerEESoftBlockBridge", "getCompanyName"));
            window.Call("PayPerEESoftBlockBridge", "logToSplunk", "PPE soft block shown");
            Assert.Contains("FeaturesBridge: TrackPayrollGenericEvent PPE soft block shown", StandIn.Records);

            StandInSettings.Write("[FeaturesBridge]\ngetPayrollSubEndDate.Fails=1\n");
            Assert.Equal("soon", PluginWindow.Open("PayrollPayPerEmployeePlugin").Call("PayPerEEBridge", "getSubsEndDate"));
        }

        [Fact]
        public void LegacyToSymphonyBridgeHydratesTheCampsUrlAndSignsIn()
        {
            StandInSettings.Write(Camps + "[FeaturesBridge]\nGetRealmId=4620816365\n" +
                "getPrimaryContactDetails={\"firstName\":\"Kim\",\"lastName\":\"Lee\",\"maskedEmailAddress\":\"k***@example.com\"}\n" +
                "[ProxyToQb]\nIUSUserId=123145678901\nIsAdminUser=1\n[HydrationV2]\nURL=https://hydrate.test/v2\n[QBBrowser]\ndoQBDTODHydration=1\n" +
                "[Cookies]\nqbn.authid=9130355097612345\n");
            PluginWindow window = PluginWindow.Open("PayrollLegacyToSymphonyPlugin");

            Assert.Equal("https://hydrate.test/v2?userId=123145678901&realmId=4620816365&url=" +
                Uri.EscapeDataString("https://camps.test/app/index.html?LK=123456789012345&src=&payrollLK="), window.Call("LToSBridge", "getCampsURL"));
            Assert.Equal(true, window.Call("LToSBridge", "performLoginAndHydration", "b-7", "{\"flow\":\"ltos\"}"));
            Assert.Contains("QBBrowser: doQBDTODHydration REQUEST_AUTHTOKEN b-7 -> all {\"flow\":\"ltos\"}", StandIn.Records);
            Assert.Equal(true, window.Call("LToSBridge", "isQBDTAdminUser"));
            Assert.Equal(", Kim Lee (k***@example.com), ", window.Call("LToSBridge", "getPrimaryContactInfo"));

            Assert.Equal("9130355097612345", PluginWindow.Open("PayrollMTLAddressV2Plugin").Call("QBAuthID", "getAuthID"));
        }

        [Fact]
        public void LegacyToSymphonyWithoutHydrationKeepsThePlainCampsUrlAndNoContactIsABlank()
        {
            StandInSettings.Write(Camps);
            PluginWindow window = PluginWindow.Open("PayrollLegacyToSymphonyPlugin");
            Assert.Equal("https://camps.test/app/index.html?LK=123456789012345&src=&payrollLK=", window.Call("LToSBridge", "getCampsURL"));
            Assert.Equal(false, window.Call("LToSBridge", "performLoginAndHydration", "b-7", ""));
            Assert.Equal(" ", window.Call("LToSBridge", "getPrimaryContactInfo"));
        }

        [Fact]
        public void CampsWindowUrlAndItsBizLogic()
        {
            StandInSettings.Write(Camps + "[Environment]\nESTORE_MYACCOUNT=https://camps-e2e.test/app/index.html\n[QIMWrapper]\nUserAuthID=9130355097612345\n" +
                "[ProxyToQb]\nEIN=12-3456789\nReleaseNumber=5\nCompanyName=Rock Castle Construction\n");
            PluginWindow window = PluginWindow.Open("CampsHelpMenuPlugin");
            Assert.Equal("https://camps-e2e.test/app/index.html?LK=123456789012345", window.Settings["Url"]);
            Assert.Equal("none", window.Settings["Auth"]);
            Assert.Equal("MDI", window.Settings["WindowType"]);

            Assert.Equal("12-3456789", window.Call("CampsBizLogic", "getEIN"));
            Assert.Equal(5, window.Call("CampsBizLogic", "getQBReleaseVer"));
            Assert.Equal("Rock Castle Construction", window.Call("CampsBizLogic", "getCompanyName"));
            Assert.Equal(false, window.Call("CampsBizLogic", "hasActivePayrollSubscription"));

            Assert.Equal(true, window.Call("CampsBizLogic", "launchUrl", "https://camps.test/billing?a=1", "false"));
            Assert.Contains("QuickBooks: TrackLoginSync CAMPS launchUrl workflow UserId=9130355097612345, Hydration=False, Url=https://camps.test/billing?a=1", StandIn.Records);
            Assert.Contains("QuickBooks: ProcessQBCommand qbw:launch_appshell_plugin?pluginid=CampsHelpMenuPlugin&plugincontext=" +
                "{\"URL\":\"https%3a%2f%2fcamps.test%2fbilling%3fa%3d1\",\"HYDRATION\":\"false\"}", StandIn.Records);
            Assert.Equal(false, window.Call("CampsBizLogic", "launchUrl", "", "true"));
            Assert.Single(StandIn.Records, r => r.Contains("ProcessQBCommand"));
        }

        [Fact]
        public void CampsContextChoosesUrlAuthAndWindowType()
        {
            StandInSettings.Write("[DCE:CampsCefBrowser]\nV2HydrationEnabled=1\n");
            PluginWindow window = PluginWindow.Open("CampsHelpMenuPlugin", "{\"URL\":\"https://camps.test/billing\",\"ALLOWMOVE\":\"false\"}");
            Assert.Equal("https://camps.test/billing", window.Settings["Url"]);
            Assert.Equal("QBDT_OII", window.Settings["Auth"]);
            Assert.Equal("Modal", window.Settings["WindowType"]);
            Assert.Equal("https://account-portal.example/app/index.html", PluginWindow.Open("CampsHelpMenuPlugin", "{}").Settings["Url"]);
            Assert.Equal("none", PluginWindow.Open("CampsHelpMenuPlugin", "{\"HYDRATION\":\"FALSE\"}").Settings["Auth"]);

            StandInSettings.Write("[DCE:CampsCefBrowser]\nV2HydrationEnabled=1\n[INI:CampsCefBrowser]\nV2HydrationEnabled=0\n");
            window = PluginWindow.Open("CampsHelpMenuPlugin");
            Assert.Equal("none", window.Settings["Auth"]);
            Assert.Equal("https://account-portal.example/app/index.html?LK=", window.Settings["Url"]);
        }
    }
}
