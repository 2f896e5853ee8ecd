using AppShellHost;
using QuickBooks.AppShell.Plugins.TaskManagerPlugin;
using StandIns;
using Xunit;

namespace Tests
{
    public class TaskManagerTests
    {
        private const string Company = "[FeaturesBridge]\nGetRealmId=4620816365\nGetCompanyGuid=0F8A2C11-77D3-4E5B-A9C0-1B2C3D4E5F60\n";
        private const string Suffix = "?realmId=4620816365&guid=0F8A2C11-77D3-4E5B-A9C0-1B2C3D4E5F60";

        [Fact]
        public void TaskManagerUrlFromEnvironmentThenDCE()
        {
            StandInSettings.Write(Company);
            Assert.Equal("https://taskmanager.example/app/taskmanagerDT", PluginWindow.Open("qbdt-approval-taskmanager-ui").Settings["Url"]);

            StandInSettings.Write(Company + "[Environment]\nTASKMANAGER_PLUGIN=https://taskmanager-qa.test/dt\n");
            Assert.Equal("https://taskmanager-qa.test/dt" + Suffix, PluginWindow.Open("qbdt-approval-taskmanager-ui").Settings["Url"]);

            StandInSettings.Write(Company + "[Environment]\nTASKMANAGER_PLUGIN=https://taskmanager-qa.test/dt\n[DCE:TaskManagerPlugin]\nURL=https://taskmanager-dce.test/dt\n");
            Assert.Equal("https://taskmanager-dce.test/dt" + Suffix, PluginWindow.Open("qbdt-approval-taskmanager-ui").Settings["Url"]);
        }

        [Fact]
        public void TaskManagerNativeAnswersAdminAndOpensTransactions()
        {
            StandInSettings.Write(Company + "IsAdminUser=1\n");
            PluginWindow window = PluginWindow.Open("qbdt-approval-taskmanager-ui");
            Assert.Equal(window.BrowserId, TaskManagerPluginCallback.browserInstanceId);

            Assert.Equal(true, window.Call("TaskManagerNative", "isAdminUser", window.BrowserId));
            window.Call("TaskManagerNative", "openTransaction", window.BrowserId, "qbw:opentxn?txnId=41&tView=9");
            Assert.Contains("QuickBooks: ExecQBCommand qbw:opentxn?txnId=41&tView=9", StandIn.Records);
        }

        [Fact]
        public void AuthIdFallsBackToThePtcCookie()
        {
            StandInSettings.Write("[Cookies]\nqbn.authid=AUTH-1\nqbn.ptc.authid=PTC-2\n");
            Assert.Equal("AUTH-1", TaskManagerPluginInstance.getAuthID());
            StandInSettings.Write("[Cookies]\nqbn.authid= \nqbn.ptc.authid=PTC-2\n");
            Assert.Equal("PTC-2", TaskManagerPluginInstance.getAuthID());
            StandInSettings.Write("");
            Assert.Equal("", TaskManagerPluginInstance.getAuthID());
        }

        [Fact]
        public void WebOIIDashBoardWindowFromContextAndItsCompanyAnswers()
        {
            StandInSettings.Write(Company + "GetQBMajorVersion=34\nGetReleaseString=R5P\nGetCompanyName=Rock Castle Construction\n" +
                "GetIAMUserId=9341452712345678\nIsAdminUser=1\nGetActiveSku=Enterprise\nIsMASEnable=1\n");
            PluginWindow window = PluginWindow.Open("WebOIIDashBoard", "{\"url\":\"https://usermanagement.test/hello\",\"width\":\"900\",\"height\":\"640\"}");
            Assert.Equal("https://usermanagement.test/hello", window.Settings["Url"]);
            Assert.Equal("900", window.Settings["Width"]);
            Assert.Equal("640", window.Settings["Height"]);

            Assert.Equal(34, window.Call("QBDTWebOIIDashBoard", "getQBMajorVersion"));
            Assert.Equal("R5P", window.Call("QBDTWebOIIDashBoard", "getMinorVersion"));
            Assert.Equal("Rock Castle Construction", window.Call("QBDTWebOIIDashBoard", "getCompanyName"));
            Assert.Equal("0F8A2C11-77D3-4E5B-A9C0-1B2C3D4E5F60", window.Call("QBDTWebOIIDashBoard", "getCompanyFileGuid"));
            Assert.Equal("9341452712345678", window.Call("QBDTWebOIIDashBoard", "getOIIUserName"));
            Assert.Equal("4620816365", window.Call("QBDTWebOIIDashBoard", "getIUSRealmId"));
            Assert.Equal(true, window.Call("QBDTWebOIIDashBoard", "isAdminUser"));
            Assert.Equal("Enterprise", window.Call("QBDTWebOIIDashBoard", "getQBSKU"));

            // the merchant service is a paid one: off whatever the settings say
            Assert.Equal(false, window.Call("QBDTWebOIIDashBoard", "isMASEnable"));
        }

        [Fact]
        public void WebOIIDashBoardKeepsItsDefaultsForKeysTheContextLacks()
        {
            StandInSettings.Write(Company);
            PluginWindow window = PluginWindow.Open("WebOIIDashBoard", "{\"width\":\"900\"}");
            Assert.Equal("https://usermanagement.example/app/qbdt-usrmgmt/hello", window.Settings["Url"]);
            Assert.Equal("900", window.Settings["Width"]);
            Assert.Equal("580", window.Settings["Height"]);
            Assert.Equal("750", PluginWindow.Open("WebOIIDashBoard", "not json").Settings["Width"]);
        }
    }
}
