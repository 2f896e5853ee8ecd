// Stand-in for the host's multi-entity library (MultiEntity.Managed): the document exchange between company files, in
// memory. Each file sent to a realm is kept until that realm deletes it; sends and deletes are recorded.
namespace MultiEntity.Managed
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using MultiEntity.Managed.DataModel;
    using MultiEntity.Managed.FileManager;
    using MultiEntity.Managed.QueryHelper;
    using MultiEntity.Managed.Utils;
    using StandIns;

    public partial class MultiEntityManager : IMultiEntityManager
    {
        private class Stored
        {
            public string From;
            public FileData File;
        }

        // realm id → the files sent to it, oldest first
        private static readonly Dictionary<string, List<Stored>> inboxes = new Dictionary<string, List<Stored>>();
        private static int lastId;

        private readonly string realmId;

        private MultiEntityManager(string realmId)
        {
            this.realmId = realmId;
        }

        /// <summary>The exchange as the company file of that realm sees it; none without a realm.</summary>
        public static IMultiEntityManager getInstance(string realmId)
        {
            return string.IsNullOrEmpty(realmId) ? null : new MultiEntityManager(realmId);
        }

        public Task<GenericResponse> CreateRequest(string partnerRealmId, IFile file)
        {
            FileData data = Util.DeserializeJSON<FileData>(file?.Data == null ? null : Encoding.ASCII.GetString(file.Data));
            if (string.IsNullOrEmpty(partnerRealmId) || data == null)
            {
                return Task.FromResult(new GenericResponse { StatusCode = StatusCode.ERR_INVALID_INPUT, Message = "no partner realm or no document" });
            }
            data.fileAttribute = new FileAttributes(file.Name, "fdp-" + Interlocked.Increment(ref lastId), DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            Store(partnerRealmId, data);
            return Task.FromResult(new GenericResponse { StatusCode = StatusCode.Success, Message = data.fileAttribute.Id });
        }

        public Task<Tuple<int, List<FileData>>> GetFDPDataPaginatedAsync(RequestType[] requestTypes, string realmId, int pageNumber, int pageSize, bool refresh)
        {
            List<FileData> all = Find(realmId, requestTypes).Select(s => Copy(s.File)).ToList();
            return Task.FromResult(Tuple.Create(all.Count, all.Skip(pageNumber * pageSize).Take(pageSize).ToList()));
        }

        public Task<List<GenericResponse>> DeleteRequestsAsync(List<FileAttributes> files)
        {
            var answers = new List<GenericResponse>();
            foreach (FileAttributes attributes in files)
            {
                int removed;
                lock (inboxes)
                {
                    removed = Inbox(realmId).RemoveAll(s => s.File.fileAttribute.Id == attributes?.Id);
                }
                StandIn.Record("MultiEntity", "DeleteRequest " + realmId + " " + attributes?.Id + (removed == 0 ? " (none)" : ""));
                answers.Add(new GenericResponse { StatusCode = removed > 0 ? StatusCode.Success : StatusCode.Error, Message = attributes?.Id });
            }
            return Task.FromResult(answers);
        }

        /// <summary>Whether this realm still has the relation request of that id from that partner.</summary>
        public Task<bool> FindRelationRequestFile(string fileId, string partnerRealmId)
        {
            return Task.FromResult(Find(realmId, new[] { RequestType.RELATION_CREATE_REQUEST })
                .Any(s => s.File.fileAttribute.Id == fileId && s.From == partnerRealmId));
        }

        /// <summary>Tells each partner of the update the realm's new id.</summary>
        public Task<GenericResponse> UpdateRequest(string realmId, RelationUpdateInfo relationUpdateInfo, RequestType requestType)
        {
            var update = new RelationUpdate { SrcRealmId = relationUpdateInfo.OldRealmId, UpdatedRealmId = relationUpdateInfo.UpdatedRealmId };
            foreach (string partner in relationUpdateInfo.PartnerRealmIds ?? new List<string>())
            {
                Store(partner, new FileData
                {
                    fileAttribute = new FileAttributes(FDPQueryHelper.FileName(requestType), "fdp-" + Interlocked.Increment(ref lastId), DateTimeOffset.UtcNow.ToUnixTimeSeconds()),
                    metaData = Util.SerializeJSON(MultiEntityMetaData.CreateInstance(requestType, Guid.NewGuid().ToString())),
                    data = Util.SerializeJSON(update)
                });
            }
            return Task.FromResult(new GenericResponse { StatusCode = StatusCode.Success });
        }

        /// <summary>The realm's relation updates, each with the outcome of reading it.</summary>
        public Task<List<Tuple<FileData, Task<GenericResponse>>>> FetchAndProcessRelationUpdateAsync(string realmId)
        {
            return Task.FromResult(Find(realmId, new[] { RequestType.RealmReset }).Select(s =>
            {
                RelationUpdate update = Util.DeserializeJSON<RelationUpdate>(s.File.data);
                bool valid = !string.IsNullOrEmpty(update?.SrcRealmId) && !string.IsNullOrEmpty(update.UpdatedRealmId);
                return Tuple.Create(Copy(s.File), Task.FromResult(new GenericResponse { StatusCode = valid ? StatusCode.Success : StatusCode.STATUSCODE_INVALIDDATA }));
            }).ToList());
        }

        /// <summary>Whether the realm has documents of those kinds waiting.</summary>
        public ServerState NeedSyncUp(string realmId, RequestType[] requestTypes, bool refresh)
        {
            return Find(realmId, requestTypes).Any() ? ServerState.NEEDS_SYNC_UP : ServerState.IN_SYNC;
        }

        private void Store(string partnerRealmId, FileData data)
        {
            lock (inboxes)
            {
                Inbox(partnerRealmId).Add(new Stored { From = realmId, File = data });
            }
            StandIn.Record("MultiEntity", "CreateRequest " + realmId + " -> " + partnerRealmId + " " + data.fileAttribute.Name + " " + data.fileAttribute.Id);
        }

        private static List<Stored> Inbox(string realmId)
        {
            if (!inboxes.TryGetValue(realmId ?? string.Empty, out List<Stored> inbox))
            {
                inboxes[realmId ?? string.Empty] = inbox = new List<Stored>();
            }
            return inbox;
        }

        private static List<Stored> Find(string realmId, RequestType[] requestTypes)
        {
            var query = new FDPQueryHelper();
            lock (inboxes)
            {
                return Inbox(realmId).Where(s => requestTypes.Contains(query.GetRequestType(s.File.fileAttribute.Name))).ToList();
            }
        }

        // what a realm gets is its own copy, as from a server
        private static FileData Copy(FileData file)
        {
            FileAttributes a = file.fileAttribute;
            return new FileData { fileAttribute = new FileAttributes(a.Name, a.Id, a.UnixUnmodifiedSince), metaData = file.metaData, data = file.data };
        }
    }
}
