using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AppShellHost;
using MultiEntity.Managed;
using MultiEntity.Managed.DataModel;
using MultiEntity.Managed.FileManager;
using MultiEntity.Managed.Utils;
using Newtonsoft.Json;
using QuickBooks.AppShell.Plugins.MultiEntityPlugin;
using StandIns;
using Xunit;

namespace Tests
{
    public class MultiEntityTests
    {
        // each test its own realms: the exchange keeps what was sent for the whole run
        private static int realms = 700;

        private static string NewRealm()
        {
            return "91303" + (++realms);
        }

        private static List<FileData> Inbox(string realm, params RequestType[] types)
        {
            return MultiEntityManager.getInstance(realm).GetFDPDataPaginatedAsync(types, realm, 0, 100, false).Result.Item2;
        }

        [Fact]
        public void WindowUrlFromDceElseTheDefault()
        {
            StandInSettings.Write("[DCE:MultiEntity]\nURL=https://multi-entity.test/plugin\n");
            Assert.Equal("https://multi-entity.test/plugin", PluginWindow.Open("MultiEntityPlugin").Settings["Url"]);

            StandInSettings.Write("");
            PluginWindow window = PluginWindow.Open("MultiEntityPlugin");
            Assert.Equal(MultiEntityPlugin.multiEntityURL, window.Settings["Url"]);
            Assert.Equal("Intercompany Transactions", window.Settings["WindowTitle"]);
        }

        [Fact]
        public void MultiEntityObjectTellsItsVersionAndTakesNoTxnIdThatIsNotANumber()
        {
            StandInSettings.Write("");
            PluginWindow window = PluginWindow.Open("MultiEntityPlugin");

            Assert.Equal("2.0", window.Call("MultiEntity", "multiEntityPluginVersion"));
            Assert.Equal(((int)StatusCode.ERR_INVALID_INPUT).ToString(), window.Call("MultiEntity", "doesTransactionIdExists", "b1", "true", "T-12"));
            Assert.Empty(StandIn.Records);
        }

        [Fact]
        public void MultiEntityAsyncNamesTheCompanyAsQuickBooksDoes()
        {
            StandInSettings.Write("[ProxyToQb]\nCompanyNameForEmail=Rock Castle Construction\n");
            Assert.Equal("Rock Castle Construction", PluginWindow.Open("MultiEntityPlugin").Call("MultiEntityAsync", "getCompanyName"));
        }

        [Fact]
        public void RelationRequestReachesThePartnerAndItsApprovalComesBack()
        {
            StandInSettings.Write("");
            string mine = NewRealm(), partner = NewRealm();
            var relations = new MultiEntityPluginHelper(TabType.Relations);

            Assert.Equal(StatusCode.SUCCESS, relations.sendRequestToService(mine, partner, (int)RELATIONTYPE.ACCOUNTS_PAYABLE_RECEIVABLE, "Rock Castle").StatusCode);
            FileData request = Inbox(partner, RequestType.RELATION_CREATE_REQUEST).Single();
            var created = Util.DeserializeJSON<RelationCreateData>(request.data);
            Assert.Equal(mine, created.SrcRealmId);
            Assert.Equal("Rock Castle", created.CompanyName);

            bool exists = false;
            Assert.Equal(StatusCode.SUCCESS, relations.doesRelationRequestFileExistInFDP(partner, request.fileAttribute.Id, mine, ref exists));
            Assert.True(exists);
            relations.doesRelationRequestFileExistInFDP(partner, request.fileAttribute.Id, NewRealm(), ref exists);
            Assert.False(exists);

            // the partner approves: its answer goes to the sender, the request is deleted
            var res = new GenericResponse();
            relations.sendResponseToService(ref res, partner, mine, request.fileAttribute.Id, RequestStatus.Approved, request.fileAttribute.UnixUnmodifiedSince, true, false);
            Assert.Equal(StatusCode.SUCCESS, res.StatusCode);
            Assert.Empty(Inbox(partner, RequestType.RELATION_CREATE_REQUEST));
            var answer = Util.DeserializeJSON<RelationResponse>(Inbox(mine, RequestType.RELATION_CREATE_RESPONSE).Single().data);
            Assert.Equal(partner, answer.SrcRealmId);
            Assert.Equal(RequestStatus.REQUESTSTATUS_APPROVE, answer.StatusCode);
            Assert.Contains(StandIn.Records, r => r.StartsWith("MultiEntity: CreateRequest " + partner + " -> " + mine + " relation_create_resp.json"));

            // a request that is gone can no more be answered
            res = new GenericResponse { StatusCode = StatusCode.SUCCESS };
            relations.sendResponseToService(ref res, partner, mine, request.fileAttribute.Id, RequestStatus.Rejected, 0, false, true);
            Assert.Equal(StatusCode.STATUSCODE_INVALIDDATA, res.StatusCode);
        }

        [Fact]
        public async Task TransactionAnswerGoesToThePartnerAndFailsWhenTheRequestIsGone()
        {
            StandInSettings.Write("");
            string mine = NewRealm(), partner = NewRealm();
            // the partner's QuickBooks sends a transaction request
            var file = new InMemoryFile { Name = "transaction_transfer_req.json" };
            file.Data = Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(new FileData { data = "{\"SrcRealmId\":\"" + partner + "\",\"Amount\":\"125.00\"}" }));
            string fileId = (await MultiEntityManager.getInstance(partner).CreateRequest(mine, file)).Message;
            var transactions = new MultiEntityPluginHelper(TabType.Transactions);

            var res = new GenericResponse();
            transactions.sendResponseToService(ref res, mine, partner, fileId, RequestStatus.Approved, 0, true, false, 41, "req-1");
            Assert.Equal(StatusCode.SUCCESS, res.StatusCode);
            Assert.Empty(Inbox(mine, RequestType.TRANSACTION_REQUEST));
            FileData answer = Inbox(partner, RequestType.TRANSACTION_RESPONSE).Single();
            Assert.Equal("req-1", Util.DeserializeJSON<TransactionMetaData>(answer.metaData).RequestID);
            Assert.Equal(RequestStatus.Success, Util.DeserializeJSON<TransactionTransferResponseData>(answer.data).StatusCode);

            // answered again, the request is gone: rolled back; with no QuickBooks transaction or rejection to undo, a failure
            res = new GenericResponse();
            transactions.sendResponseToService(ref res, mine, partner, fileId, RequestStatus.Approved, 0, true, false, -1, "req-1");
            Assert.Equal(StatusCode.FAIL, res.StatusCode);
            res = new GenericResponse();
            transactions.sendResponseToService(ref res, mine, partner, fileId, RequestStatus.Rejected, 0, true, false, -1, "");
            Assert.Equal(StatusCode.FAIL, res.StatusCode);
            Assert.DoesNotContain(StandIn.Records, r => r.StartsWith("FeaturesBridge:"));
        }
    }
}
