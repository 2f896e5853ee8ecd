using AppShellHost;
using QuickBooks.AppShell.Plugins.MileagePlugin;
using StandIns;
using Xunit;

namespace Tests
{
    public class MileageTests
    {
        private const string Company = "[FeaturesBridge]\nGetRealmId=4620816365\nGetCompanyGuid=0F8A2C11-77D3-4E5B-A9C0-1B2C3D4E5F60\n";

        [Fact]
        public void WindowUrlCarriesRealmAndGuidOnTheConfiguredBase()
        {
            StandInSettings.Write(Company);
            Assert.Equal("https://track-mileage.example/app/track-mileage-ui/trackmileage?realmId=4620816365&guid=0F8A2C11-77D3-4E5B-A9C0-1B2C3D4E5F60",
                PluginWindow.Open("MileagePlugin").Settings["Url"]);

            StandInSettings.Write(Company + "[DCE:TRACK_MILEAGE]\nTRACK_MILEAGE_PLUGIN_URL=https://mileage.test/ui\n");
            Assert.Equal("https://mileage.test/ui?realmId=4620816365&guid=0F8A2C11-77D3-4E5B-A9C0-1B2C3D4E5F60",
                PluginWindow.Open("MileagePlugin").Settings["Url"]);

            StandInSettings.Write(Company + "[DCE:TRACK_MILEAGE]\nTRACK_MILEAGE_PLUGIN_URL=https://mileage.test/ui\n[INI:MileagePlugin]\nE2EEnabled=1\n");
            Assert.StartsWith("https://track-mileage-e2e.example/app/track-mileage-ui/trackmileage?realmId=4620816365",
                PluginWindow.Open("MileagePlugin").Settings["Url"]);
        }

        [Fact]
        public void CallbackKeepsTheBrowserIdAndTellsQuickBooksOnClose()
        {
            StandInSettings.Write(Company);
            PluginWindow window = PluginWindow.Open("MileagePlugin");
            Assert.Equal(window.BrowserId, MileageBrowserIdRepo.Instance.getBrowserId());

            window.Close();
            Assert.Contains("FeaturesBridge: OnMileageRateEditableClosed", StandIn.Records);
        }

        [Fact]
        public void JSObjectHandsThePageToFeaturesBridgeAndItsAnswerBack()
        {
            StandInSettings.Write(Company + "CreateVehicle={\"id\":\"V-7\"}\nGetMileageRatesData=[{\"rate\":0.67}]\nGetUserDataForMileage.0=[{\"name\":\"Job A\"}]\n");
            PluginWindow window = PluginWindow.Open("MileagePlugin");

            Assert.Equal("{\"id\":\"V-7\"}", window.Call("MileageNative", "CreateVehicle", "b1", "false", "{\"name\":\"Van\"}"));
            Assert.Contains("FeaturesBridge: CreateVehicle {\"name\":\"Van\"}", StandIn.Records);
            Assert.Equal("[{\"rate\":0.67}]", window.Call("MileageNative", "LoadAllMileageRates", "b1", "false"));
            Assert.Equal("[{\"name\":\"Job A\"}]", window.Call("MileageNative", "MileageGetJobs", "b1", "false"));

            window.Call("MileageNative", "AddOrUpdateApprovedTrip", "b1", "false", "{\"miles\":12}", "true");
            Assert.Contains("FeaturesBridge: AddOrUpdateApprovedTrip {\"miles\":12} update", StandIn.Records);
        }

        [Fact]
        public void SnapshotWithABlankDateIsAnErrorWithoutNativeCall()
        {
            StandInSettings.Write(Company + "FetchSnapshotData=[{\"trip\":1}]\n");
            PluginWindow window = PluginWindow.Open("MileagePlugin");

            string answer = (string)window.Call("MileageNative", "FetchSnapshotData", "b1", "false", "", "2026-12-31");
            Assert.Contains("\"Success\":\"Failed\"", answer);
            Assert.Contains("\"ErrorCode\":\"100\"", answer);
            Assert.Equal("[{\"trip\":1}]", window.Call("MileageNative", "FetchSnapshotData", "b1", "false", "2026-01-01", "2026-12-31"));
        }

        [Fact]
        public void SdkRequestGoesThroughTheQbXmlProcessor()
        {
            StandInSettings.Write(Company);
            PluginWindow window = PluginWindow.Open("MileagePlugin");

            string response = (string)window.Call("MileageNative", "ExecuteSDKRequest", "b1", "false",
                "<?xml version=\"1.0\"?><?qbxml version=\"13.0\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\"><CustomerQueryRq requestID=\"7\"/></QBXMLMsgsRq></QBXML>");
            Assert.Contains("<CustomerQueryRs statusCode=\"0\"", response);
            Assert.Contains("requestID=\"7\"", response);
            Assert.Contains(StandIn.Records, r => r.StartsWith("QuickBooks: ProcessRequest MileagePlugin <QBXML>"));
        }
    }
}
