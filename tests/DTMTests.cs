using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using AppShellHost;
using Newtonsoft.Json.Linq;
using QuickBooks.AppShell.Plugins.DTM;
using StandIns;
using Xunit;

namespace Tests
{
    public class DTMTests
    {
        private const string Guid = "5b1d6c2e-0c37-4b43-9f51-2a6e1c0f7d11";
        private const string SignedIn = "[QIMWrapper]\nSignedInUserName=pat@example.com\nRealmId=913\n[IUSHelper]\nTicket=T-77\nHydrationURL=https://ius.test/hydrate\n";

        /// <summary>Writes the settings with the company and a bulk-migration root of its own (LocalApplicationData is
        /// $XDG_DATA_HOME under Mono); returns the root.</summary>
        private static string WriteBulkMigration(string ini)
        {
            string data = Path.Combine(Path.GetTempPath(), "qbdt-dtm-tests");
            if (Directory.Exists(data))
            {
                Directory.Delete(data, true);
            }
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            StandInSettings.Write("[ProxyToQb]\nMajorVersion=34\n[FeaturesBridge]\nGetCompanyGuid=" + Guid + "\n" + ini);
            string root = Path.Combine(data, "Intuit", "BatchMigration", "34");
            Directory.CreateDirectory(root);
            return root;
        }

        /// <summary>Exports a company through the page's calls and saves it in the bulk-migration store.</summary>
        private static string SaveExport(PluginWindow window, string root, string guid)
        {
            window.Call("DTMAsync", "bmExportAccountingData", "");
            window.Call("DTMAsync", "bmExportMetadata", "{\"company\":\"Rock Castle\"}", "");
            window.Call("DTMAsync", "bmExportPayRollData", "2026", "false", "");
            string folder = Path.Combine(root, guid);
            Assert.Equal(true, window.Call("DTMAsync", "bmSaveExportFile", folder));
            return folder;
        }

        [Fact]
        public void WindowUrlComesFromEnvironmentOrDceWithTheContextAndIsHydratedWhenSignedIn()
        {
            StandInSettings.Write("[DCE:DTM]\nURL=https://migration.test/ui\n");
            PluginWindow window = PluginWindow.Open("DTM", "{\"accesspoint\":\"MENU\",\"dtsessionid\":\"S-1\",\"defaultTab\":\"review\",\"bmcyclicexpid\":\"exp-9\"}");
            Assert.Equal("https://migration.test/ui?accesspoint=MENU&dtsessionid=S-1&defaultPluginTab=review&bmcyclicexpid=exp-9", window.Settings["Url"]);
            Assert.Equal("MODAL", window.Settings["WindowType"]);
            Assert.Equal("Start your migration", window.Settings["WindowTitle"]);
            Assert.Equal("1200x900", window.Settings["Width"] + "x" + window.Settings["Height"]);

            StandInSettings.Write("[Environment]\nDTM_PLUGIN=https://env.test/dtm?a=1\n[DCE:DTM]\nURL=https://migration.test/ui\n" + SignedIn);
            Assert.Equal("https://ius.test/hydrate?userId=pat%40example.com&realmId=913&url=" + Uri.EscapeDataString("https://env.test/dtm?a=1&accesspoint=&dtsessionid="),
                PluginWindow.Open("DTM", "{}").Settings["Url"]);

            PluginWindow pre = PluginWindow.Open("DTM", "{\"isPreMigrationFlow\":\"true\"}");
            Assert.Equal("MDI 1420x940 min 1420x940 Explore FenriVex Online resizable false",
                pre.Settings["WindowType"] + " " + pre.Settings["Width"] + "x" + pre.Settings["Height"] + " min " + pre.Settings["MinWidth"] + "x" +
                pre.Settings["MinHeight"] + " " + pre.Settings["WindowTitle"] + " resizable " + pre.Settings["IsWindowResizable"]);

            StandInSettings.Write("[DCE:R4Adv]\nURL=https://r4adv.test/explore\n" + SignedIn);
            PluginWindow sandbox = PluginWindow.Open("DTM", "{\"accesspoint\":\"qboasandbox\"}");
            Assert.Equal("https://ius.test/hydrate?userId=pat%40example.com&url=" + Uri.EscapeDataString("https://r4adv.test/explore?accesspoint=qboasandbox&dtsessionid="),
                sandbox.Settings["Url"]);
            Assert.Equal("MODAL 1200x800 min 1200x800 Explore FenriVex Online Advanced resizable true",
                sandbox.Settings["WindowType"] + " " + sandbox.Settings["Width"] + "x" + sandbox.Settings["Height"] + " min " + sandbox.Settings["MinWidth"] + "x" +
                sandbox.Settings["MinHeight"] + " " + sandbox.Settings["WindowTitle"] + " resizable " + sandbox.Settings["IsWindowResizable"]);
        }

        [Fact]
        public void HydrationIsSkippedForIesUpgradesWhenSwitchedOffAndWhenSignedOut()
        {
            StandInSettings.Write("[DCE:DTM]\nURL=https://migration.test/ui\n" + SignedIn);
            Assert.Equal("https://migration.test/ui?accesspoint=IESUpgrade_Menu&dtsessionid=", PluginWindow.Open("DTM", "{\"accesspoint\":\"IESUpgrade_Menu\"}").Settings["Url"]);
            Assert.Equal("https://migration.test/ui?accesspoint=MENU&dtsessionid=&bmcyclicexpid=sandboxIes-4",
                PluginWindow.Open("DTM", "{\"accesspoint\":\"MENU\",\"bmcyclicexpid\":\"sandboxIes-4\"}").Settings["Url"]);

            StandInSettings.Write("[DCE:DTM]\nURL=https://migration.test/ui\nSkipHydrationForIESUpgrade=false\n" + SignedIn);
            Assert.StartsWith("https://ius.test/hydrate?", PluginWindow.Open("DTM", "{\"accesspoint\":\"IESUpgrade_Menu\"}").Settings["Url"]);

            StandInSettings.Write("[DCE:DTM]\nURL=https://migration.test/ui\nHydration=false\n" + SignedIn);
            Assert.Equal("https://migration.test/ui?accesspoint=MENU&dtsessionid=", PluginWindow.Open("DTM", "{\"accesspoint\":\"MENU\"}").Settings["Url"]);

            StandInSettings.Write("[DCE:DTM]\nURL=https://migration.test/ui\n[QIMWrapper]\nSignedInUserName=pat@example.com\n");
            Assert.Equal("https://migration.test/ui?accesspoint=MENU&dtsessionid=", PluginWindow.Open("DTM", "{\"accesspoint\":\"MENU\"}").Settings["Url"]);
        }

        [Fact]
        public void DefaultFlowTakesMinimumSizesFromDceAndItsTitleFromTheContext()
        {
            StandInSettings.Write("[DCE:DTM]\nWidth=1300\nHeight=950\n");
            PluginWindow window = PluginWindow.Open("DTM", "{\"minWidth\":\"1250\",\"windowTitle\":\"Move to QBO\",\"isMDI\":\"true\"}");
            Assert.Equal("MDI 1250x900 min 1300x950 Move to QBO", window.Settings["WindowType"] + " " + window.Settings["Width"] + "x" +
                window.Settings["Height"] + " min " + window.Settings["MinWidth"] + "x" + window.Settings["MinHeight"] + " " + window.Settings["WindowTitle"]);

            StandInSettings.Write("[DCE:DTM]\nIESUpgradeTitleDisabled=true\n");
            Assert.Equal("Export to FenriVex Online", PluginWindow.Open("DTM", "{}").Settings["WindowTitle"]);
        }

        [Fact]
        public void PreMigrationChecklistUrlCarriesTheContext()
        {
            StandInSettings.Write("[DCE:DTM]\nURL=https://migration.test/ui?v=2\n");
            PluginWindow window = PluginWindow.Open("DTMPreMigrationChecklist", "{\"accesspoint\":\"HOME\",\"comingFrom\":\"banner\",\"dtsessionid\":\"S-2\"}");
            Assert.Equal("https://migration.test/ui?v=2&accesspoint=HOME&comingFrom=banner&dtsessionid=S-2", window.Settings["Url"]);
            Assert.Equal("MDI", window.Settings["WindowType"]);
        }

        [Fact]
        public void CallbackKeepsTheBrowserIdAndOnCloseCleansTheExportAndClosesACyclicMigrationsCompany()
        {
            WriteBulkMigration("BMGetCyclicExpId=exp-9\n");
            PluginWindow window = PluginWindow.Open("DTM");
            Assert.Equal(window.BrowserId, DTMPluginCallback.browserInstanceId);
            string export = Path.GetDirectoryName((string)window.Call("DTMAsync", "bmExportAccountingData", ""));
            Assert.True(Directory.Exists(export));

            window.Close();
            Assert.False(Directory.Exists(export));
            Assert.Contains("QuickBooks: ExecQBCommand qbw:close_company", StandIn.Records);
            Assert.Contains("QuickBooks: TrackingToSplunkAndDataLake DTM_CLOSED   pageLoadCount=1", StandIn.Records);
        }

        [Fact]
        public void CloseLeavesTheCompanyOpenForIesCyclesAndTheExportWhenBulkMigrationIsOffButClosesTheStandAloneTool()
        {
            WriteBulkMigration("BMGetCyclicExpId=iesUpgrade-3\n");
            PluginWindow.Open("DTM").Close();
            Assert.Contains(StandIn.Records, r => r.StartsWith("FeaturesBridge: BMCleanUpExportFolder"));
            Assert.DoesNotContain("QuickBooks: ExecQBCommand qbw:close_company", StandIn.Records);

            WriteBulkMigration("BMGetCyclicExpId=exp-9\nIsStandAloneToolEnabled=1\n[DCE:BulkMigration]\nBulkMigrationDisabled=1\n");
            PluginWindow.Open("DTM").Close();
            Assert.DoesNotContain(StandIn.Records, r => r.StartsWith("FeaturesBridge: BMCleanUpExportFolder"));
            Assert.Equal(new[] { "QuickBooks: TrackingToSplunkAndDataLake DTM_STANDALONETOOL_BEANSTALK_CLOSED   ", "QuickBooks: ExecQBCommand qbw:close_company",
                "QuickBooks: TrackingToSplunkAndDataLake DTM_CLOSED   pageLoadCount=1" }, StandIn.Records);
        }

        [Fact]
        public void DTMObjectAnswersWithQuickBooksValuesSwitchesAndFileChecksums()
        {
            StandInSettings.Write("[FeaturesBridge]\nGetPayRollData.2026=<payroll/>\nGetConnectedAppsData=[{\"app\":\"TSheets\"}]\n" +
                "[DCE:DTM]\nModernisationEnabled=1\nPayrollPIIEncryptionEnabled=0\n[DCE:BulkMigration]\nBulkMigrationFlowV2Enabled=0\n");
            PluginWindow window = PluginWindow.Open("DTM");
            Assert.Equal("<payroll/>", window.Call("DTM", "getPayrollData", "2026", "false", ""));
            Assert.Equal("[{\"app\":\"TSheets\"}]", window.Call("DTM", "getConnectedAppsData", ""));
            Assert.Equal("V4", window.Call("DTM", "getPreMigrationVersion"));
            Assert.Equal(true, window.Call("DTM", "isModernizationEnabled"));
            Assert.Equal(false, window.Call("DTM", "isPIIEncryptionEnabledForPayroll"));
            Assert.Equal("V1", window.Call("DTM", "bmGetBulkMigrationVersion"));

            window.Call("DTM", "launchHelpInExternal", "https://help.example/dtm?x=1");
            window.Call("DTM", "launchHelpInExternal", "javascript:alert(1)");
            window.Call("DTM", "launchHelpInExternal", "file:///etc/passwd");
            Assert.Equal(new[] { "QuickBooks: ExecQBCommand qbw:qbbrowser?url=https%3A%2F%2Fhelp.example%2Fdtm%3Fx%3D1&external=y" }, StandIn.Records);

            string file = Path.Combine(Path.GetTempPath(), "qbdt-dtm-md5.txt");
            File.WriteAllText(file, "hello migration\n");
            Assert.Equal("/KSPr53Av0AjvzWajf1pvg==", window.Call("DTM", "getMD5Checksum", file));
            Assert.Equal(16L, window.Call("DTM", "getFileSize", file));
        }

        [Fact]
        public void DTMAsyncObjectExportsSavesChecksAndCleansABulkMigration()
        {
            string root = WriteBulkMigration("BMExportAccountingData=BEANSTALK-1\nBMExportPayRollData.2026=<payroll year=\"2026\"/>\n" +
                "BMGetCompanyFileName=Rock Castle.QBW\nExportAllFixDataToXlsx=/tmp/fixes.xlsx\n");
            PluginWindow window = PluginWindow.Open("DTM");
            Assert.Equal("/tmp/fixes.xlsx", window.Call("DTMAsync", "exportAllFixDataToXlsx", ""));
            Assert.Equal("401 Unauthorized", window.Call("DTMAsync", "uploadData", "https://qbo.test/upload", "3", ""));

            string folder = SaveExport(window, root, Guid);
            string[] saved = Array.ConvertAll(Directory.GetFiles(folder), Path.GetFileName);
            Array.Sort(saved, StringComparer.Ordinal);
            Assert.Equal(new[] { "Beanstalk.zlib", "FileName.txt", "Metadata.json", "Payroll_data.xml", "checksum.txt" }, saved);
            Assert.Equal(true, window.Call("DTMAsync", "IsFolderIntact", folder));
            Assert.Equal("{\"company\":\"Rock Castle\"}", window.Call("DTMAsync", "bmGetExportMetaData", Guid));
            Assert.Equal("<payroll year=\"2026\"/>", window.Call("DTMAsync", "bmGetPayrollExportData", Guid));

            Assert.Equal(Guid, (string)JObject.Parse((string)window.Call("DTMAsync", "bmCleanupAllFiles", "false"))["crashDeletedGuids"]);
            Assert.False(Directory.Exists(folder));
            Assert.Contains("FeaturesBridge: SetBatchMigrationV2ExpId", StandIn.Records);
            Assert.Equal("[]", window.Call("DTMAsync", "bmGetListOfSavedFiles"));
            Assert.Contains("disabled", (string)JObject.Parse((string)window.Call("DTMAsync", "getTemplateExportByTransactionTypeInfo", "true", ""))["exportError"]);
        }

        [Fact]
        public void SavedExportStopsBeingIntactWhenAFileChanges()
        {
            string root = WriteBulkMigration("BMExportAccountingData=BEANSTALK-1\nBMExportPayRollData.2026=<payroll/>\n");
            PluginWindow window = PluginWindow.Open("DTM");
            string folder = SaveExport(window, root, Guid);
            File.AppendAllText(Path.Combine(folder, "Payroll_data.xml"), " ");

            Assert.Equal(false, window.Call("DTMAsync", "IsFolderIntact", folder));
            Assert.Equal("", window.Call("DTMAsync", "bmGetPayrollExportData", Guid));
            Assert.Equal("", window.Call("DTMAsync", "bmGetExportMetaData", Guid));
        }

        [Fact]
        public void CleanupKeepsExportsWhileAMigrationRunsOrAfterARecentCrashAndDropsOldOnes()
        {
            const string Other = "0f8a2c11-77d3-4e5b-a9c0-1b2c3d4e5f60";
            string root = WriteBulkMigration("GetBatchMigrationV2ExpId=run-1\nBMExportAccountingData=B\n");
            PluginWindow window = PluginWindow.Open("DTM");
            string folder = SaveExport(window, root, Guid);
            string old = SaveExport(window, root, Other);
            Directory.SetLastWriteTime(old, DateTime.Now.AddHours(-49));

            Assert.Equal("{}", window.Call("DTMAsync", "bmCleanupAllFiles", "true"));
            Assert.True(Directory.Exists(folder));
            Assert.False(Directory.Exists(old));

            StandInSettings.Write(File.ReadAllText(Environment.GetEnvironmentVariable("QBDT_STANDIN")).Replace("run-1", "") + "[DCE:BulkMigration]\nBulkMigrationCrashWaitTime=60\n");
            Assert.Equal("true", (string)JObject.Parse((string)window.Call("DTMAsync", "bmCleanupAllFiles", "true"))["crashRecovered"]);
            Assert.True(Directory.Exists(folder));

            File.WriteAllText(Path.Combine(root, "heartbeat"), "");
            Assert.Equal(Guid, (string)JObject.Parse((string)window.Call("DTMAsync", "bmCleanupAllFiles", "true"))["normalDeletedGuids"]);
            Assert.False(Directory.Exists(folder));
            Assert.False(File.Exists(Path.Combine(root, "heartbeat")));
        }

        [Fact]
        public void UploadPutsTheFileToThePresignedUrlAndDeletesItOnceUploadedUnlessBackedUp()
        {
            int port = FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            try
            {
                string root = WriteBulkMigration("BMExportAccountingData=BEANSTALK-1\n[INI:DTM]\nBackupBeanstalk=1\n");
                PluginWindow window = PluginWindow.Open("DTM");
                string file = Path.Combine(root, "upload.zlib");
                File.WriteAllText(file, "BEANSTALK-1");
                string url = "http://127.0.0.1:" + port + "/bucket/upload.zlib?sig=1";

                Task<string> received = Receive(listener, HttpStatusCode.OK);
                Assert.Equal(200, window.Call("DTMAsync", "UploadFileToAWSS3UsingPreSignedUrl", url, file, "{\"Content-Type\":\"application/zlib\"}", "30", "true"));
                Assert.Equal("PUT /bucket/upload.zlib?sig=1 application/zlib BEANSTALK-1", received.Result);
                Assert.True(File.Exists(file));

                StandInSettings.Write(File.ReadAllText(Environment.GetEnvironmentVariable("QBDT_STANDIN")).Replace("BackupBeanstalk=1", ""));
                received = Receive(listener, HttpStatusCode.Forbidden);
                Assert.Equal(403, window.Call("DTMAsync", "UploadFileToAWSS3UsingPreSignedUrl", url, file, "", "30", "true"));
                Assert.True(File.Exists(file));
                received = Receive(listener, HttpStatusCode.OK);
                Assert.Equal(200, window.Call("DTMAsync", "UploadFileToAWSS3UsingPreSignedUrl", url, file, "", "30", "true"));
                Assert.False(File.Exists(file));

                // the payroll logs are zipped for the upload and cleaned up after it, also when it fails
                string logs = Directory.CreateDirectory(Path.Combine(root, "logs")).FullName;
                File.WriteAllText(Path.Combine(logs, "QBXLAdinExport.log"), "export log");
                Assert.Equal(-1, window.Call("DTMAsync", "UploadPayrollLogs", "", logs, "", "30", "c1"));
                received = Receive(listener, HttpStatusCode.OK);
                Assert.Equal(200, window.Call("DTMAsync", "UploadPayrollLogs", url, logs, "", "30", "c1"));
                Assert.Equal(new[] { Path.Combine(logs, "QBXLAdinExport.log") }, Directory.GetFileSystemEntries(logs));

                SaveExport(window, root, Guid);
                received = Receive(listener, HttpStatusCode.OK);
                Assert.Equal(200, window.Call("DTMAsync", "bmUploadAccountingDataToIDX", url, Guid, "", "30"));
                Assert.EndsWith("BEANSTALK-1", received.Result);
                Assert.True(File.Exists(Path.Combine(root, Guid, "Beanstalk.zlib")));
                Assert.Equal(-1, window.Call("DTMAsync", "bmUploadAccountingDataToIDX", url, Other(Guid), "", "30"));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void WithTheDispatcherSwitchOffTheAccessPointsOwnDceSwitchDecidesWhetherTheDispatcherIsUsed()
        {
            StandInSettings.Write("[DCE:DTM]\nDispatcherEnabled=0\nDispatcherEnabledIES=1\n");
            DTMInstance.AccessPoint = "IESUpgrade_Menu";
            Assert.True(DTMDispatch.IsDispatcherEnabled());
            DTMInstance.AccessPoint = "MENU";
            Assert.False(DTMDispatch.IsDispatcherEnabled());

            StandInSettings.Write("[DCE:DTM]\nDispatcherEnabled=0\nDispatcherEnabledBeanstalk=1\n");
            DTMInstance.AccessPoint = "SHORTCUT";
            Assert.True(DTMDispatch.IsDispatcherEnabled());

            StandInSettings.Write("");
            DTMInstance.AccessPoint = "HOME";
            Assert.True(DTMDispatch.IsDispatcherEnabled());
        }

        private static string Other(string guid)
        {
            return guid.Replace('5', '6');
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>The next request the listener gets, as "METHOD path content-type body"; answered with status.</summary>
        private static Task<string> Receive(HttpListener listener, HttpStatusCode status)
        {
            return Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.StatusCode = (int)status;
                context.Response.Close();
                return context.Request.HttpMethod + " " + context.Request.RawUrl + " " + context.Request.ContentType + " " + body;
            });
        }
    }
}
