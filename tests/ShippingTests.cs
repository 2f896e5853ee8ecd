using AppShellHost;
using StandIns;
using Xunit;

namespace Tests
{
    public class ShippingTests
    {
        private const string Company = "[FeaturesBridge]\nGetRealmId=9130355512\nIsUserMasterAdminOfRealm=9130355512\n" +
            "GetMMAUserIdOfRealm=owner@northwind.test\nGetSybaseAdminName=Dana Whitfield\n" +
            "GetCompanyInfo={\"CompanyInfo\":{\"CompanyName\":\"Northwind Outfitters\"}}\n[qbmas32]\nGetCompanyFileAuthId=cf-auth-77d1\n";

        private const string Invoice = "{\"Launch\":\"CreateLabel\",\"accessPoint\":\"InvoiceToolbar\",\"selectIDs\":[{\"TxnId\":\"1A2-99\"," +
            "\"TxnType\":\"Invoice\",\"RecNum\":\"412\",\"CustomerName\":\"Ada Lane\",\"CustomerEmail\":\"ada@lane.test\"," +
            "\"ShipToAddress1\":\"12 Elm St\",\"ShipToCity\":\"Reno\",\"SOFWContainerinfo\":\"box-3\"}]}";

        [Fact]
        public void ShippingManagerOpensOnTheLaunchPageAndReadsTheInvoiceAndTheCompany()
        {
            StandInSettings.Write(Company + "[DCE:ShippingEngineMgr]\nURL=https://ship.test/manager\n");
            PluginWindow window = PluginWindow.Open("ShippingManagerSetupPlugin", Invoice);

            Assert.Equal("https://ship.test/manager?Launch=CreateLabel", window.Settings["Url"]);
            Assert.Equal("InvoiceToolbar", window.Call("ShippingManager", "GetLaunchAccessPoint"));
            Assert.Contains("\"TxnId\": \"1A2-99\"", (string)window.Call("ShippingManager", "GetTransaction"));
            Assert.Equal("Ada Lane", window.Call("ShippingManager", "GetCustomerName"));
            Assert.Equal("ada@lane.test", window.Call("ShippingManager", "GetCustomerEmail"));
            Assert.Contains("\"shipToCity\": \"Reno\"", (string)window.Call("ShippingManager", "GetShipToAddress"));
            Assert.Equal("box-3", window.Call("ShippingManager", "GetSOFWContainerDetails"));
            Assert.Equal(true, window.Call("ShippingManager", "IsUserMMAAndPrimaryAdminOfRealm"));
            Assert.Equal("cf-auth-77d1", window.Call("ShippingManager", "GetAuthId"));
            Assert.Contains("\"CompanyName\": \"Northwind Outfitters\"", (string)window.Call("ShippingManager", "GetCompanyInfo"));
            Assert.Equal("owner@northwind.test", window.Call("ShippingManager", "GetEmailOfPrimaryAdminOfRealm"));
            Assert.Equal("Dana Whitfield", window.Call("ShippingManager", "GetMMAFirstNameAndLastName"));
            Assert.Equal("1.0", window.Call("ShippingManager", "ShippingManagerPluginVersion"));
        }

        [Fact]
        public void WithoutDceTheUrlComesFromTheContextElseTheDefaultAndTheLaunchPageIsTheDashboard()
        {
            StandInSettings.Write(Company);
            Assert.Equal("https://ship.ctx/ui?Launch=Dashboard", PluginWindow.Open("ShippingManagerSetupPlugin", "{\"URL\":\"https://ship.ctx/ui\"}").Settings["Url"]);
            Assert.Equal("https://shipping.example/qbdt-ship-fulfillment-ui/shipmanager?appSource=qbdt&Launch=Dashboard",
                PluginWindow.Open("ShippingManagerSetupPlugin", "{}").Settings["Url"]);
        }

        [Fact]
        public void CompanyAndAdminQueriesNeedARealmAndTheUserMasterAdminOfIt()
        {
            StandInSettings.Write(Company.Replace("IsUserMasterAdminOfRealm=9130355512", "IsUserMasterAdminOfRealm=5550001111"));
            PluginWindow window = PluginWindow.Open("ShippingManagerSetupPlugin", Invoice);
            Assert.Equal(false, window.Call("ShippingManager", "IsUserMMAAndPrimaryAdminOfRealm"));

            StandInSettings.Write(Company.Replace("GetRealmId=9130355512", "GetRealmId="));
            Assert.Equal(false, window.Call("ShippingManager", "IsUserMMAAndPrimaryAdminOfRealm"));
            Assert.Equal("", window.Call("ShippingManager", "GetCompanyInfo"));
            Assert.Equal("", window.Call("ShippingManager", "GetEmailOfPrimaryAdminOfRealm"));
            Assert.Equal("", window.Call("ShippingManager", "GetMMAFirstNameAndLastName"));
        }

        [Fact]
        public void ContextWithoutASelectionGivesEmptyTransactionAndAddress()
        {
            StandInSettings.Write(Company);
            PluginWindow window = PluginWindow.Open("ShippingManagerSetupPlugin", "{\"Launch\":\"Dashboard\"}");
            Assert.Equal("", window.Call("ShippingManager", "GetLaunchAccessPoint"));
            Assert.Contains("\"TxnId\": \"\"", (string)window.Call("ShippingManager", "GetTransaction"));
            Assert.Equal("", window.Call("ShippingManager", "GetCustomerName"));
            Assert.Contains("\"shipToAddress1\": \"\"", (string)window.Call("ShippingManager", "GetShipToAddress"));
        }
    }
}
