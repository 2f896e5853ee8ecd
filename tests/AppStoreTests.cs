using AppShellHost;
using BrowserCore.Interfaces;
using StandIns;
using Xunit;

namespace Tests
{
    public class AppStoreTests
    {
        private const string Admin = "[ProxyToQb]\nIUSRealmId=9130355512\nIUSUserId=ius-5521\nCompanyNameForEmail=Northwind Outfitters\n" +
            "[FeaturesBridge]\nIsAdminUser=1\nIsUserMasterAdminOfRealm=9130355512\nIsUserPartOfRealm=9130355512\nIsOAuth2HeaderValid=1\n" +
            "GetMMAUserIdOfRealm=owner@northwind.test\nGetSybaseAdminName=Dana Whitfield\nGetQBVersionAsJSON={\"version\":\"34.0\"}\n" +
            "GetCompanyFileNameAndPath=C:\\Company\\Northwind.qbw\nGetInstalledQBVersionsAsJson=[\"33.0\",\"34.0\"]\n" +
            "GetWC3AppsRegisteredStatusAsJson.app-ship,app-sync={\"app-ship\":true,\"app-sync\":false}\n" +
            "GetAppName.app-ship.M-OLD=ShipEasy\nIsValidTransfer.app-ship.M-OLD=1\nGetWC3MachineIdentifierFromConfigDataFile=M-NEW\n";

        [Fact]
        public void AppStoreAnswersThePageAndSetsUpReconnectsAndTransfersAppsOverTheWebConnector()
        {
            StandInSettings.Write(Admin + "UpdateToCurrentHost=1\n[AppVR]\nQBOAuthSDK.dll=1.4.0, 2.0.1\n[DCE:WC3]\nURL=https://apps.test/store\n");
            PluginWindow window = PluginWindow.Open("QBAppStorePlugin");

            Assert.Equal("https://apps.test/store", window.Settings["Url"]);
            Assert.Equal("9130355512", window.Call("QBDTAppstore", "getRealmID"));
            Assert.Equal(true, window.Call("QBDTAppstore", "isUserAdminAndMMA"));
            Assert.Equal(false, window.Call("QBDTAppstore", "isUserAdminAndNonMMAOrGuest"));
            Assert.Equal("owner@northwind.test", window.Call("QBDTAppstore", "getMMAUserID"));
            Assert.Equal("Northwind Outfitters", window.Call("QBDTAppstore", "getCompanyName"));
            Assert.Equal("Dana Whitfield", window.Call("QBDTAppstore", "getSybaseAdminName"));
            Assert.Equal("{\"app-ship\":true,\"app-sync\":false}", window.Call("QBDTAppstore", "getWC3AppsRegisteredStatus", "app-ship,app-sync"));
            Assert.Equal("{\"version\":\"34.0\"}", window.Call("QBDTAppstore", "getQBVersion"));
            Assert.Equal("[\"33.0\",\"34.0\"]", window.Call("QBDTAppstore", "getInstalledQBVersionsAsJSON", "false"));
            Assert.Equal(true, window.Call("QBDTAppstore", "isDifferentOAuthSDKsInstalled", "0"));

            Assert.Equal("{\"StatusCode\":0,\"Message\":\"Subscribed ShipEasy\"}", window.Call("QBDTAppstoreAsync", "setupAppAsync", "app-ship", "ShipEasy", "wss-1"));
            Assert.Contains("WebConnector: CreateWssConnection 9130355512 C:\\Company\\Northwind.qbw ius-5521", StandIn.Records);
            Assert.Equal("{\"StatusCode\":0,\"Message\":\"Reconnected ShipEasy\"}", window.Call("QBDTAppstoreAsync", "reconnectWssConnectionAsync", "app-ship", "M-OLD"));
            Assert.Equal("{\"StatusCode\":0,\"Message\":\"Transfer App Succeeded\"}", window.Call("QBDTAppstoreAsync", "transferAppAsync", "app-ship", "M-OLD"));
            Assert.Contains("FeaturesBridge: UpdateToCurrentHost app-ship M-OLD", StandIn.Records);
            Assert.Contains("FeaturesBridge: ReleaseTransferAppLock app-ship M-NEW", StandIn.Records);
        }

        [Fact]
        public void SetupRefusesWithoutAdminAndMasterAdminOrWebConnectorAndReportsAnExpiredSession()
        {
            StandInSettings.Write(Admin.Replace("IsUserMasterAdminOfRealm=9130355512", ""));
            PluginWindow window = PluginWindow.Open("QBAppStorePlugin");
            Assert.Equal(true, window.Call("QBDTAppstore", "isUserAdminAndNonMMAOrGuest"));
            Assert.Equal("{\"StatusCode\":1,\"Message\":\"Login with proper user and try again\"}", window.Call("QBDTAppstoreAsync", "setupAppAsync", "app-ship", "ShipEasy", ""));
            Assert.DoesNotContain(StandIn.Records, r => r.StartsWith("WebConnector: SubscribeApp"));

            StandInSettings.Write(Admin.Replace("IsOAuth2HeaderValid=1", "") + "[WebConnector]\nLaunchFails=1\n");
            Assert.Equal("{\"StatusCode\":3,\"Message\":\"Session timed out\"}", window.Call("QBDTAppstoreAsync", "setupAppAsync", "app-ship", "ShipEasy", ""));
            Assert.Equal("{\"StatusCode\":3,\"Message\":\"Session timed out\"}", window.Call("QBDTAppstoreAsync", "transferAppAsync", "app-ship", "M-OLD"));

            StandInSettings.Write(Admin + "[WebConnector]\nLaunchFails=1\n");
            Assert.Equal("{\"StatusCode\":1,\"Message\":\"Failed to launch Webconnector\"}", window.Call("QBDTAppstoreAsync", "setupAppAsync", "app-ship", "ShipEasy", ""));

            StandInSettings.Write(Admin);
            Assert.Equal("{\"StatusCode\":1,\"Message\":\"Invalid input\"}", window.Call("QBDTAppstoreAsync", "setupAppAsync", "app-ship", " ", ""));
        }

        [Fact]
        public void ReconnectNeedsAUserOfTheRealmAndAnAppNameOnlyForAnAppFromAnotherMachine()
        {
            StandInSettings.Write(Admin.Replace("IsUserPartOfRealm=9130355512", "IsUserPartOfRealm=5550001111"));
            PluginWindow window = PluginWindow.Open("QBAppStorePlugin");
            Assert.Equal("{\"StatusCode\":1,\"Message\":\"Login with proper user OII credentials and try again\"}",
                window.Call("QBDTAppstoreAsync", "reconnectWssConnectionAsync", "app-ship", "M-OLD"));

            // no source machine: the realm's connection is reconnected without an app name
            StandInSettings.Write(Admin);
            Assert.NotNull(window.Call("QBDTAppstoreAsync", "reconnectWssConnectionAsync", "app-ship", ""));
            Assert.Contains("WebConnector: ReconnectWssConnection 9130355512 ius-5521 app-ship C:\\Company\\Northwind.qbw ", StandIn.Records);
        }

        [Fact]
        public void TransferStopsAtAnInvalidTransferOrAHostTableNotUpdatedAndAlwaysReleasesTheLock()
        {
            StandInSettings.Write(Admin.Replace("IsValidTransfer.app-ship.M-OLD=1", ""));
            PluginWindow window = PluginWindow.Open("QBAppStorePlugin");
            Assert.Equal("{\"StatusCode\":1,\"Message\":\"Invalid input\"}", window.Call("QBDTAppstoreAsync", "transferAppAsync", "app-ship", "M-OLD"));
            Assert.Equal(new[] { "FeaturesBridge: ReleaseTransferAppLock app-ship M-OLD" }, StandIn.Records);

            StandInSettings.Write(Admin);
            Assert.Equal("{\"StatusCode\":0,\"Message\":\"Failed to update table for host\"}", window.Call("QBDTAppstoreAsync", "transferAppAsync", "app-ship", "M-OLD"));
            Assert.Contains("FeaturesBridge: ReleaseTransferAppLock app-ship M-OLD", StandIn.Records);
        }

        [Fact]
        public void InstalledVersionsAreReadOnlyWhenDceAllowsAndSdksDifferOnlyByMajorVersion()
        {
            StandInSettings.Write(Admin + "[AppVR]\nQBOAuthSDK.dll=2.0.1, 2.3.0\n");
            PluginWindow window = PluginWindow.Open("QBAppStorePlugin");
            Assert.Equal(false, window.Call("QBDTAppstore", "isDifferentOAuthSDKsInstalled", "0"));
            Assert.Contains("QuickBooks: TrackingToSplunkAndDataLake DifferentOAuthSDKVersionsFound False AppVR ", StandIn.Records);

            StandInSettings.Write(Admin + "[AppVR]\nQBOAuthSDK.dll=1.4.0, 2.0.1\n[DCE:WC3]\nReadInstalledQBVersions=false\nReadInstalledOAuthSDKVersions=False\n");
            Assert.Equal("", window.Call("QBDTAppstore", "getInstalledQBVersionsAsJSON", "false"));
            Assert.Equal(false, window.Call("QBDTAppstore", "isDifferentOAuthSDKsInstalled", "0"));
            Assert.Empty(StandIn.Records);
        }

        [Fact]
        public void ApprovalsReadVendorsSitesUsersAndRealmFromQuickBooks()
        {
            StandInSettings.Write("[ProxyToQb]\nIUSRealmId=9130355512\n[FeaturesBridge]\nGetVendorList=[{\"Name\":\"Acme Freight\"}]\n" +
                "GetInventorySiteList.0=[{\"Name\":\"Main Warehouse\"}]\nGetUserList=[{\"Name\":\"Dana\"}]\n");
            PluginWindow window = PluginWindow.Open("qbdt-approvals-plugin");

            Assert.Equal("https://approvals.example/app/approval-templates", window.Settings["Url"]);
            Assert.Equal("[{\"Name\":\"Acme Freight\"}]", window.Call("WorkflowNative", "GetVendorList"));
            Assert.Equal("[{\"Name\":\"Main Warehouse\"}]", window.Call("WorkflowNative", "GetInventorySiteList"));
            Assert.Equal("[{\"Name\":\"Dana\"}]", window.Call("WorkflowNative", "GetUserList"));
            Assert.Equal("9130355512", window.Call("WorkflowNative", "GetRealmID"));
        }

        [Fact]
        public void RegistrationHandsOverTheProductAndMachineRunsCommandsAndAcceptsDownloads()
        {
            StandInSettings.Write("[ProxyToQb]\nLicenseNumber= 1234-5678-9012-345 \nInstallNo=123-456\nActiveSku=Enterprise\nSeats=5\nMajorVersion=34\n" +
                "[FeaturesBridge]\nGetMachineID=MID-7f3a\n");
            PluginWindow window = PluginWindow.Open("WebRegMigrationPlugin", "{\"URL\":\"https://reg.test/populate\"}");

            Assert.Equal("https://reg.test/populate", window.Settings["Url"]);
            Assert.Equal("123456789012345", window.Call("WebRegData", "GetLicenseNumber"));
            Assert.Equal("123456", window.Call("WebRegData", "GetProductNumber"));
            Assert.Equal("Enterprise", window.Call("WebRegData", "GetQBFlavor"));
            Assert.Equal("5", window.Call("WebRegData", "GetSeats"));
            Assert.Equal("2024", window.Call("WebRegData", "GetVersionYear"));
            Assert.Equal("MID-7f3a", window.Call("WebRegData", "GetMachineID"));
            Assert.Equal(System.Environment.MachineName, window.Call("WebRegData", "GetComputerName"));
            Assert.Equal(true, window.Call("WebRegData", "runQBCommand", "qbw:register"));
            Assert.Contains("QuickBooks: ProcessQBCommand qbw:register", StandIn.Records);
            AssertDownloadAcceptedNotSilent(window);

            Assert.Equal("https://signup.example/registration/populateData", PluginWindow.Open("WebRegMigrationPlugin", "{}").Settings["Url"]);
            StandInSettings.Write("[ProxyToQb]\nMajorVersion=R34\n");
            Assert.Equal("", window.Call("WebRegData", "GetVersionYear"));
        }

        [Theory]
        [InlineData("SampleMDIPlugin", true)]
        [InlineData("SampleModalPlugin", true)]
        [InlineData("SamplePlugin", false)]
        public void SampleCallbacksTellAppCoreTheBrowserIdAndAnswerDownloads(string pluginId, bool acceptsDownloads)
        {
            StandInSettings.Write("");
            PluginWindow window = PluginWindow.Open(pluginId);
            Assert.Contains("AppCore: OnBrowserContextCreated " + window.BrowserId, StandIn.Records);
            if (acceptsDownloads)
            {
                AssertDownloadAcceptedNotSilent(window);
            }
            else
            {
                Assert.False(window.Download("https://files.test/receipts.csv", out IBrowserDownload download));
            }
        }

        private static void AssertDownloadAcceptedNotSilent(PluginWindow window)
        {
            Assert.True(window.Download("https://files.test/receipts.csv", out IBrowserDownload download));
            Assert.False(download.SilentDownloadEnable);
            Assert.Equal("", download.DownloadFilePath);
        }
    }
}
