using System.IO;
using AppShellHost;
using QuickBooks.AppShell.Plugins.BankFeedsFdpPlugin;
using StandIns;
using Xunit;

namespace Tests
{
    public class BankFeedsTests
    {
        private static readonly string LogDir = Path.Combine(Path.GetTempPath(), "bankfeeds-test") + Path.DirectorySeparatorChar;
        private const string Company = "[FeaturesBridge]\nGetRealmId=4620816365\nGetCompanyGuid={0F8A2C11-77D3-4E5B-A9C0-1B2C3D4E5F60}\n";

        private static string Payload(string name)
        {
            string path = LogDir + name;
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        private static void WriteWithLog(string ini)
        {
            if (Directory.Exists(LogDir))
            {
                Directory.Delete(LogDir, true);
            }
            Directory.CreateDirectory(LogDir);
            StandInSettings.Write("[FeaturesBridge]\nGetLogFileDirectory=" + LogDir + "\n" + ini);
        }

        [Fact]
        public void WidgetsOpenOnTheContextUrlAndKeepWhatTheyHandBack()
        {
            WriteWithLog("[DCE:Online]\nEnableIDXWidgetLogging=1\n[QBONLI32]\nIsAcquireTransactionCompleted=1\n");
            var responses = BankFeedsWidgetResponseManager.GetInstance.connectionResponses;

            Assert.Equal("https://idx.test/add", PluginWindow.Open("AddConnection", "{\"URL\":\"https://idx.test/add\"}").Settings["Url"]);
            PluginWindow add = PluginWindow.Open("AddConnection");
            Assert.Equal("https://bankfeeds.example/qbdt-olb-idx-ui/addConnection", add.Settings["Url"]);
            add.Call("QBDTAddConnection", "onAddConnectionWidgetCallBack", "0", "{\"a\":1}");
            Assert.Equal("{\"a\":1}", responses[(int)FdpWidgetType.AddConnection]);
            Assert.Equal("{\"a\":1}", Payload("JSonAddConnectionSuccessPayload.dat"));

            PluginWindow manage = PluginWindow.Open("ManageConnection");
            Assert.Equal("https://bankfeeds.example/qbdt-olb-idx-ui/manageConnections", manage.Settings["Url"]);
            manage.Call("QBDTManageConnection", "onManageConnectionWidgetCallBack", "0", "{\"m\":2}");
            manage.Call("QBDTManageConnection", "openExternalBrowser", "P-77");
            Assert.Equal("{\"m\":2}", responses[(int)FdpWidgetType.ManageConnection]);
            Assert.Equal("{\"m\":2}", Payload("JSonManageConnectionPayload.dat"));
            Assert.Equal("P-77", BankFeedsWidgetResponseManager.GetInstance.externalBrowserProviderIds[(int)FdpWidgetType.ManageConnection]);

            PluginWindow refresh = PluginWindow.Open("RefreshConnection", "{\"URL\":\"https://idx.test/refresh\"}");
            Assert.Equal("https://idx.test/refresh", refresh.Settings["Url"]);
            refresh.Call("QBDTRefreshConnection", "onRefreshConnectionWidgetCallBack", "0", "{\"r\":3}");
            Assert.Equal("{\"r\":3}", responses[(int)FdpWidgetType.RefreshConnection]);
            Assert.Equal("{\"r\":3}", Payload("JSonRefreshConnectionPayload.dat"));

            PluginWindow status = PluginWindow.Open("StatusConnection");
            Assert.Equal("https://qbdt-olb-idx.example/qbdt-olb-idx-ui/statusConnection", status.Settings["Url"]);
            status.Call("QBDTStatusConnection", "onStatusConnectionWidgetCallBack", "0", "{\"s\":4}");
            Assert.Equal("{\"s\":4}", responses[(int)FdpWidgetType.StatusConnection]);
            Assert.Equal("{\"s\":4}", Payload("JSonStatusConnectionPayload.dat"));
            Assert.Equal(true, status.Call("QBDTStatusConnection", "canCloseWidget"));
        }

        [Fact]
        public void FailedAddConnectionIsTrackedNotKeptAndPayloadsNeedWidgetLogging()
        {
            WriteWithLog("[DCE:Online]\nEnableIDXWidgetLogging=1\n");
            var responses = BankFeedsWidgetResponseManager.GetInstance.connectionResponses;
            responses.Remove((int)FdpWidgetType.AddConnection);

            PluginWindow add = PluginWindow.Open("AddConnection");
            add.Call("QBDTAddConnection", "onAddConnectionWidgetCallBack", "3", "{\"err\":1}");
            Assert.False(responses.ContainsKey((int)FdpWidgetType.AddConnection));
            Assert.Equal("{\"err\":1}", Payload("JSonAddConnectionErrorPayload.dat"));
            Assert.Contains("QuickBooks: TrackingToSplunkAndDataLake IDXComposableAPIs - AddConnection error. Json: {\"err\":1}   ", StandIn.Records);

            WriteWithLog("");
            PluginWindow.Open("StatusConnection").Call("QBDTStatusConnection", "onStatusConnectionWidgetCallBack", "0", "{\"s\":5}");
            Assert.Equal("{\"s\":5}", responses[(int)FdpWidgetType.StatusConnection]);
            Assert.Null(Payload("JSonStatusConnectionPayload.dat"));
            Assert.Equal(false, PluginWindow.Open("StatusConnection").Call("QBDTStatusConnection", "canCloseWidget"));
        }

        [Fact]
        public void CashFlowHubUrlCarriesRealmGuidAndContextAndNativeGivesRecordNumbers()
        {
            StandInSettings.Write(Company + "GetInternalRecNumFromListIDForCOA.80000001-1=17\n[DCE:CASH_FLOW]\nHAP_ID=article000999\n");
            PluginWindow window = PluginWindow.Open("CFPlugin", "{\"context\":\"banking\"}");

            Assert.Equal("https://plugin-host.example/cash-plugin/index?realmId=4620816365&guid={0F8A2C11-77D3-4E5B-A9C0-1B2C3D4E5F60}&context=banking",
                window.Settings["Url"]);
            Assert.Equal("article000999", window.Settings["HapId"]);
            Assert.Equal("2.0", window.Call("CFNative", "GetCFHPluginVersion"));
            Assert.Equal("[{\"listId\":\"80000001-1\",\"coaRecNum\":\"17\"},{\"listId\":\"X\",\"coaRecNum\":\"0\"}]",
                window.Call("CFNative", "GetInternalRecNumListIDForCOAList", "[{\"listId\":\"80000001-1\"},{\"listId\":\"X\"}]"));
        }

        [Fact]
        public void CashFlowHubBaseComesFromTheEnvironmentBeforeTheDce()
        {
            StandInSettings.Write(Company + "[DCE:CASH_FLOW]\nCASH_FLOW_PLUGIN_URL=https://cfh-dce.test/hub\n");
            Assert.StartsWith("https://cfh-dce.test/hub?realmId=4620816365&guid=", PluginWindow.Open("CFPlugin").Settings["Url"]);
            Assert.Equal("article000750", PluginWindow.Open("CFPlugin").Settings["HapId"]);

            StandInSettings.Write(Company + "[DCE:CASH_FLOW]\nCASH_FLOW_PLUGIN_URL=https://cfh-dce.test/hub\n[Environment]\nQBDT_CFH_PLUGIN=https://cfh-env.test/hub\n");
            Assert.EndsWith("https://cfh-env.test/hub?realmId=4620816365&guid={0F8A2C11-77D3-4E5B-A9C0-1B2C3D4E5F60}&context=",
                PluginWindow.Open("CFPlugin").Settings["Url"]);
        }

        [Fact]
        public void BoiWindowReadsUrlFlagAndHapIdFromConfiguration()
        {
            StandInSettings.Write("[DCE:BOIReporting]\nURL=https://boi-dce.test/boirc\nIsPreROAV3Enabled=1\nhap_id=article000321\n");
            PluginWindow window = PluginWindow.Open("BOIPlugin");
            Assert.Equal("https://boi-dce.test/boirc", window.Settings["Url"]);
            Assert.Equal("true", window.Settings["IsPreROAV3Enabled"]);
            Assert.Equal("article000321", window.Settings["HapId"]);
            Assert.True(window.JSObjects.ContainsKey("QBBOIInfo"));

            StandInSettings.Write("[DCE:BOIReporting]\nURL=https://boi-dce.test/boirc\nIsPreROAV3Enabled=0\n[Environment]\nQBDT_BOI_ENDPOINT=https://boi-env.test/boirc\n");
            window = PluginWindow.Open("BOIPlugin");
            Assert.Equal("https://boi-env.test/boirc", window.Settings["Url"]);
            Assert.Equal("false", window.Settings["IsPreROAV3Enabled"]);
            Assert.Equal("", window.Settings["HapId"]);

            StandInSettings.Write("");
            Assert.Equal("https://boi.example/company-ui/boirc", PluginWindow.Open("BOIPlugin").Settings["Url"]);
            Assert.Equal("false", PluginWindow.Open("BOIPlugin").Settings["IsPreROAV3Enabled"]);
        }

        [Fact]
        public void FtuDashboardEvaluatesItsConfigurationAndAnswersThePage()
        {
            StandInSettings.Write(Company +
                "GetFeatureDiscoveryDashboardConfig={\"sections\":[{\"rule\":\"ShowBanking\",\"cards\":[{\"rule\":\"HasFeeds\",\"activate\":\"FeedsOn\"}]},{\"rule\":\"ShowPayroll\",\"cards\":[{\"rule\":\"HasFeeds\"}]}]}\n" +
                "GetQBVersionYear=2026\nGetSurveyVisibility.nps=1\nGetDiscoveryWalkthroughName.FirstInvoice=invoice-tour\n" +
                "[ACE]\nShowBanking=1\nHasFeeds=true\nIndustry=retail\n[ProxyToQb]\nLicenseNumber=1234-5678\nMajorVersion=36\nReleaseString=R5P\n");
            PluginWindow window = PluginWindow.Open("FTUDashboardPlugin");
            Assert.Null(window.Window);
            Assert.True(window.JSObjects.ContainsKey("QBPreference"));

            Assert.Equal("{\"sections\":[{\"rule\":\"true\",\"cards\":[{\"rule\":\"true\",\"activate\":\"false\"}]},{\"rule\":\"false\",\"cards\":[{\"rule\":\"HasFeeds\"}]}]}",
                window.Call("QBDTFTUDashboard", "getEvaluatedDashboardConfiguration"));
            Assert.Equal(true, window.Call("QBDTFTUDashboard", "getSurveyVisibility", "nps"));
            Assert.Equal(false, window.Call("QBDTFTUDashboard", "getSurveyVisibility", "other"));
            Assert.Equal(true, window.Call("QBDTFTUDashboard", "evaluateRule", "HasFeeds"));
            Assert.Equal("retail", window.Call("QBDTFTUDashboard", "getAceVariableValue", "Industry"));
            Assert.Equal("2026", window.Call("QBDTFTUDashboard", "getQBVersionYear"));
            Assert.Equal(36, window.Call("QBDTFTUDashboard", "getQBMajorVersion"));
            Assert.Equal("R5P", window.Call("QBDTFTUDashboard", "getMinorVersion"));
            Assert.Equal("1234-5678", window.Call("QBDTFTUDashboard", "getLicenseNumber"));
            Assert.Equal("4620816365", window.Call("QBDTFTUDashboard", "getRealmId"));
            Assert.Equal("{0F8A2C11-77D3-4E5B-A9C0-1B2C3D4E5F60}", window.Call("QBDTFTUDashboard", "getCompanyFileGuid"));

            Assert.Equal("invoice-tour", window.Call("QBDTFTUDashboard", "fetchGuidedWalkthroughName", "FirstInvoice"));
            window.Call("QBDTFTUDashboard", "markWalkthroughSeen", "invoice-tour");
            Assert.Equal(true, window.Call("QBDTFTUDashboard", "executeQBCommand", "qbw:open_invoice"));
            Assert.Contains("FeaturesBridge: MarkGuidedWalkthroughSeen invoice-tour", StandIn.Records);
            Assert.Contains("QuickBooks: ProcessQBCommand qbw:open_invoice", StandIn.Records);
        }

        [Fact]
        public void FtuDashboardWithoutAValidConfigurationGivesNothing()
        {
            StandInSettings.Write("[FeaturesBridge]\nGetFeatureDiscoveryDashboardConfig={\"sections\":\n");
            Assert.Equal("", PluginWindow.Open("FTUDashboardPlugin").Call("QBDTFTUDashboard", "getEvaluatedDashboardConfiguration"));
        }

        [Fact]
        public void CampsWindowTakesUrlAndAuthFromContextAndLaunchesItself()
        {
            StandInSettings.Write("[ProxyToQb]\nEIN=12-3456789\nActiveSku=Premier Accountant\nReleaseNumber=5\nCompanyName=Rock Castle\n[QIMWrapper]\nUserAuthID=934145\n");
            PluginWindow window = PluginWindow.Open("CampsCefPlugin", "{\"URL\":\"https://camps.test/account\",\"AUTH\":\"QBDT_OII\"}");
            Assert.Equal("https://camps.test/account", window.Settings["Url"]);
            Assert.Equal("QBDT_OII", window.Settings["Auth"]);
            Assert.Equal("none", PluginWindow.Open("CampsCefPlugin").Settings["Auth"]);

            Assert.Equal("12-3456789", window.Call("CampsBizLogic", "getEIN"));
            Assert.Equal("Premier Accountant", window.Call("CampsBizLogic", "getQBFlavor"));
            Assert.Equal(5, window.Call("CampsBizLogic", "getQBReleaseVer"));
            Assert.Equal("Rock Castle", window.Call("CampsBizLogic", "getCompanyName"));
            Assert.Equal("934145", window.Call("CampsBizLogic", "getUserAuthID"));
            Assert.Equal(false, window.Call("CampsBizLogic", "hasActivePayrollSubscription"));

            Assert.Equal(true, window.Call("CampsBizLogic", "launchUrl", "https://camps.test/bill?a=1&b=x y", "true"));
            Assert.Contains("QuickBooks: ProcessQBCommand qbw:launch_appshell_plugin?pluginid=CampsCefPlugin&plugincontext={\"URL\":\"https%3a%2f%2fcamps.test%2fbill%3fa%3d1%26b%3dx+y\",\"AUTH\":\"QBDT_OII\"}",
                StandIn.Records);
            Assert.Equal(true, window.Call("CampsBizLogic", "runQBCommand", "qbw:open_company_info"));
            Assert.Contains("QuickBooks: ProcessQBCommand qbw:open_company_info", StandIn.Records);
        }

        [Fact]
        public void CampsLaunchWithoutUrlRunsNothingAndWithoutHydrationKeepsAuth()
        {
            StandInSettings.Write("");
            PluginWindow window = PluginWindow.Open("CampsCefPlugin");
            Assert.Equal(false, window.Call("CampsBizLogic", "launchUrl", "", "true"));
            Assert.DoesNotContain(StandIn.Records, r => r.StartsWith("QuickBooks: ProcessQBCommand"));

            window.Call("CampsBizLogic", "launchUrl", "https://camps.test/a", "false");
            Assert.Contains("QuickBooks: ProcessQBCommand qbw:launch_appshell_plugin?pluginid=CampsCefPlugin&plugincontext={\"URL\":\"https%3a%2f%2fcamps.test%2fa\"}",
                StandIn.Records);
        }

        [Fact]
        public void PlusMigrationOpensTheOfferOfItsSkuSignedInAndAnswersThePage()
        {
            StandInSettings.Write("[ProxyToQb]\nActiveSku=Pro Plus\nInstallNo= 123-456 \nSeats=3\nIUSUserId=1231460\n" +
                "[Environment]\nIPD_PRO_PLUS=https://ipd.test/pro\n[IUSHelper]\nTicket=tok\n[QIMWrapper]\nUserAuthID=934145\n");
            PluginWindow window = PluginWindow.Open("PlusMigrationPlugin");
            Assert.Equal("https://ipd.test/pro", window.Settings["Url"]);
            Assert.Equal("QBDT_OII", window.Settings["Auth"]);

            Assert.Equal("Pro Plus", window.Call("QBData", "getQBFlavor"));
            Assert.Equal("123456", window.Call("QBData", "getProductNumber"));
            Assert.Equal("3", window.Call("QBData", "getSeats"));
            Assert.Equal("1231460", window.Call("QBData", "getIUSUserID"));
            Assert.Equal("934145", window.Call("QBData", "getUserAuthID"));
            Assert.Equal(true, window.Call("QBData", "runQBCommand", "qbw:upgrade"));
            Assert.Contains("QuickBooks: ProcessQBCommand qbw:upgrade", StandIn.Records);
        }

        [Fact]
        public void PlusMigrationUrlFollowsTheSkuUnlessTheContextNamesOne()
        {
            const string Dce = "[DCE:dtAppShell]\nplusmigProIPDUrl=https://ipd.test/pro\nplusmigPreIPDUrl=https://ipd.test/premier\n";
            const string Default = "https://qbdtsubspaymentcapture.app.example/qbdtpurchase";
            foreach (var (sku, url) in new[] { ("Pro", "https://ipd.test/pro"), ("Professional Services", "https://ipd.test/premier"), ("Enterprise", Default) })
            {
                StandInSettings.Write("[ProxyToQb]\nActiveSku=" + sku + "\n" + Dce);
                PluginWindow window = PluginWindow.Open("PlusMigrationPlugin");
                Assert.Equal(url, window.Settings["Url"]);
                Assert.Equal("None", window.Settings["Auth"]);
            }

            StandInSettings.Write("[ProxyToQb]\nActiveSku=Pro\n");
            Assert.Equal(Default, PluginWindow.Open("PlusMigrationPlugin").Settings["Url"]);
            Assert.Equal("https://ipd.test/own", PluginWindow.Open("PlusMigrationPlugin", "{\"URL\":\"https://ipd.test/own\"}").Settings["Url"]);
        }
    }
}
