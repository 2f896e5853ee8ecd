using System.IO;
using System.Linq;
using System.Reflection;
using AppShellHost;
using BrowserCore.Interfaces;
using QuickBooks.AppShell.Plugins.SASPlugin;
using StandIns;
using Xunit;

namespace Tests
{
    public class ReceiptCaptureTests
    {
        private const string Company = "[FeaturesBridge]\nGetRealmId=4620816365\nGetCompanyGuid=0F8A2C11-77D3-4E5B-A9C0-1B2C3D4E5F60\n";
        private const string Suffix = "realmId=4620816365&guid=0F8A2C11-77D3-4E5B-A9C0-1B2C3D4E5F60";

        [Fact]
        public void SASWindowUrlHapIdAndDownloadsFromTheSettings()
        {
            StandInSettings.Write(Company);
            PluginWindow window = PluginWindow.Open("SASPlugin");
            Assert.Equal("https://receipt-capture.example/app/receipt-capture-ui/receipts?" + Suffix, window.Settings["Url"]);
            Assert.Equal("False", window.Settings["EnableFileDownload"]);
            Assert.Equal("article000008", window.Settings["HapId"]);

            StandInSettings.Write(Company + "[DCE:SNAP_AND_STORE]\nSNAP_AND_STORE_PLUGIN_URL=https://sns.test/receipts\nDOWNLOAD_HANDLER_ENABLED=1\nHAP_ID=article000099\n");
            window = PluginWindow.Open("SASPlugin");
            Assert.Equal("https://sns.test/receipts?" + Suffix, window.Settings["Url"]);
            Assert.Equal("True", window.Settings["EnableFileDownload"]);
            Assert.Equal("article000099", window.Settings["HapId"]);

            StandInSettings.Write(Company + "[DCE:SNAP_AND_STORE]\nSNAP_AND_STORE_PLUGIN_URL=https://sns.test/receipts\n[INI:SASPlugin]\nE2EEnabled=1\n");
            Assert.Equal("https://receipt-capture-e2e.example/app/receipt-capture-ui/receipts?" + Suffix, PluginWindow.Open("SASPlugin").Settings["Url"]);
        }

        [Fact]
        public void SASAndUploadBillsCallbacksKeepTheBrowserIdAndSaveDownloadsUnderTemp()
        {
            StandInSettings.Write(Company);
            foreach (string id in new[] { "SASPlugin", "UploadBillsPlugin" })
            {
                PluginWindow window = PluginWindow.Open(id);
                Assert.Equal(window.BrowserId, SASBrowserIdRepo.Instance.getBrowserId());

                Assert.True(window.Download("https://files.test/receipts.csv", out IBrowserDownload download));
                Assert.True(download.SilentDownloadEnable);
                Assert.Equal(Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar), Path.GetDirectoryName(download.DownloadFilePath));
                Assert.Matches(@"^receipts_\d{17}\.csv$", Path.GetFileName(download.DownloadFilePath));
            }
        }

        [Fact]
        public void SNSNativeHandsListsTransactionsAndFormsToFeaturesBridge()
        {
            StandInSettings.Write(Company + "SNSGetUserData.0=[{\"name\":\"Office Depot\"}]\nSNSGetUserData.1=[{\"name\":\"Job A\"}]\n" +
                "SNSGetAccountsData.1=[{\"name\":\"Visa\"}]\nSNSGetClassesData=[{\"name\":\"East\"}]\n" +
                "SNSGetMatchingTxnsForBatch=[{\"TxnId\":\"41\"}]\nSNSOpenTxn={\"Status\":\"Opened\"}\n");
            PluginWindow window = PluginWindow.Open("SASPlugin");

            Assert.Equal("[{\"name\":\"Office Depot\"}]", window.Call("SNSNative", "SNSGetVendors", "b1", "false"));
            Assert.Equal("[{\"name\":\"Job A\"}]", window.Call("SNSNative", "SNSGetJobs", "b1", "false"));
            Assert.Equal("[{\"name\":\"Visa\"}]", window.Call("SNSNative", "SNSGetCCAccounts", "b1", "false"));
            Assert.Equal("[{\"name\":\"East\"}]", window.Call("SNSNative", "SNSGetClasses", "b1", "false"));
            Assert.Equal("[{\"TxnId\":\"41\"}]", window.Call("SNSNative", "SNSGetMatchedForBatchTxns", "b1", "false", "[{\"Amount\":\"9\"}]"));
            Assert.Equal("{\"Status\":\"Opened\"}", window.Call("SNSNative", "SNSOpenTxnForm", "b1", "false", "{\"TxnId\":\"41\"}"));
            Assert.Contains("FeaturesBridge: SNSOpenTxn {\"TxnId\":\"41\"}", StandIn.Records);
            Assert.Equal("4.0", window.Call("SNSNative", "SNSPluginVersion"));
        }

        [Fact]
        public void AttachedFileIsWrittenUnderTempAndItsPathPutIntoTheRequest()
        {
            StandInSettings.Write(Company + "SNSAttachDocToTxn={\"Status\":\"Attached\"}\n");
            PluginWindow window = PluginWindow.Open("SASPlugin");

            Assert.Equal("{\"Status\":\"Attached\"}", window.Call("SNSNative", "SNSAttachDocToTxn", "b1", "false",
                "aGVsbG8=", "sns-test-receipt.png", "{\"TxnId\":\"41\",\"DocPath\":\"$$$\"}"));
            string record = StandIn.Records.Single(r => r.StartsWith("FeaturesBridge: SNSAttachDocToTxn"));
            string path = Newtonsoft.Json.Linq.JObject.Parse(record.Substring(record.IndexOf('{'))).Value<string>("DocPath");
            Assert.StartsWith(Path.GetTempPath().Replace("\\", "/"), path);
            Assert.Contains("sns-test-receipt", path);
            // On Windows the file is deleted after the call; under Mono the "\" form of the path is not found.
            File.Delete(path);
        }

        [Fact]
        public void FileNameLeavingTempOrNotBase64IsRefusedWithoutNativeCall()
        {
            StandInSettings.Write(Company + "SNSCreateNewTxn={\"Status\":\"Created\"}\n");
            PluginWindow window = PluginWindow.Open("SASPlugin");

            string outside = "../sns-test-outside.png";
            Assert.Contains("\"ErrorCode\":\"103\"", (string)window.Call("SNSNative", "SNSCreateNewTxn", "b1", "false", "aGVsbG8=", outside, "{\"DocPath\":\"$$$\"}"));
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), outside)));
            Assert.Contains("\"ErrorCode\":\"103\"", (string)window.Call("SNSNative", "SNSCreateNewTxn", "b1", "false", "not base64!", "x.png", "{\"DocPath\":\"$$$\"}"));
            Assert.DoesNotContain(StandIn.Records, r => r.Contains("SNSCreateNewTxn"));

            // no file: the request goes as it is
            Assert.Equal("{\"Status\":\"Created\"}", window.Call("SNSNative", "SNSCreateNewTxn", "b1", "false", "", "", "{\"DocPath\":\"\"}"));
            Assert.Contains("FeaturesBridge: SNSCreateNewTxn {\"DocPath\":\"\"}", StandIn.Records);
        }

        [Fact]
        public void GrantIsRefusedUnlessTheOfferingIsGrantedThenCreatedOnceAndThenExists()
        {
            // SNSCreateGrant itself names UserControl (WPF), so its direct path is the private SNSCreateGrantInternal
            StandInSettings.Write(Company + "GetIAMUserId=9341452712345678\n");
            object sns = PluginWindow.Open("SASPlugin").JSObjects["SNSNative"];
            MethodInfo createGrant = sns.GetType().GetMethod("SNSCreateGrantInternal", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                Assert.Equal("{\"SNSBusinessLogicResponse\":{\"Status\":\"Success\",\"Description\":\"Grant creation failed\",\"StatusCode\":\"0\"}}",
                    createGrant.Invoke(sns, new object[] { "OFFER-SNS" }));
                Assert.Contains("FeaturesBridge: CreateGrantforOffering 4620816365 9341452712345678 OFFER-SNS", StandIn.Records);

                FeaturesBridgeGrants.GrantOfferingForTest("OFFER-SNS");
                Assert.Contains("Grant created successfully", (string)createGrant.Invoke(sns, new object[] { "OFFER-SNS" }));
                Assert.Contains("Grant already exists", (string)createGrant.Invoke(sns, new object[] { "OFFER-SNS" }));
                Assert.Contains("Grant creation failed", (string)createGrant.Invoke(sns, new object[] { "OFFER-OTHER" }));
            }
            finally
            {
                FeaturesBridgeGrants.RevokeAllForTest();
            }
        }

        [Fact]
        public void AddDocsUrlFromContextRealmGuidAndE2EBuildAndItsDownloadSwitch()
        {
            const string context = "{\"addTo\":\"bill\"}";
            StandInSettings.Write(Company + "[DCE:ADD_DOCS]\nADD_DOCS_PLUGIN_URL=https://adddocs.test/ui\nHAP_ID=article000777\nDOWNLOAD_HANDLER_ENABLED=0\n");
            PluginWindow window = PluginWindow.Open("AddDocsPlugin", context);
            Assert.Equal("https://adddocs.test/ui?addTo=bill&" + Suffix, window.Settings["Url"]);
            Assert.Equal("article000777", window.Settings["HapId"]);
            Assert.Equal("False", window.Settings["EnableFileDownload"]);

            StandInSettings.Write(Company + "[INI:ADPlugin]\nE2EEnabled=1\n");
            window = PluginWindow.Open("AddDocsPlugin");
            Assert.Equal("https://receipt-capture-e2e.example/app/receipt-capture-ui/adddocs?addTo=&" + Suffix, window.Settings["Url"]);
            Assert.Equal("True", window.Settings["EnableFileDownload"]);

            StandInSettings.Write(Company + "[INI:ADPlugin]\nE2EEnabled=1\n[INI:ADPluginBuild]\nBuildDetail=pr-512\n");
            Assert.Equal("https://receipt-capture-e2e.example/app/receipt-capture-ui/adddocs?plugin.receipt-capture-ui=pr-512&addTo=bill&" + Suffix,
                PluginWindow.Open("AddDocsPlugin", context).Settings["Url"]);
        }
    }
}
