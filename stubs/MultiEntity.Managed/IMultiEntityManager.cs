// Stand-in for the host's multi-entity library (MultiEntity.Managed): the document exchange between company files.
namespace MultiEntity.Managed
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using MultiEntity.Managed.DataModel;
    using MultiEntity.Managed.FileManager;

    public partial interface IMultiEntityManager
    {
        Task<GenericResponse> CreateRequest(string partnerRealmId, IFile file);
        Task<Tuple<int, List<FileData>>> GetFDPDataPaginatedAsync(RequestType[] requestTypes, string realmId, int pageNumber, int pageSize, bool refresh);
        Task<List<GenericResponse>> DeleteRequestsAsync(List<FileAttributes> files);
        Task<bool> FindRelationRequestFile(string fileId, string partnerRealmId);
        Task<GenericResponse> UpdateRequest(string realmId, RelationUpdateInfo relationUpdateInfo, RequestType requestType);
        Task<List<Tuple<FileData, Task<GenericResponse>>>> FetchAndProcessRelationUpdateAsync(string realmId);
        ServerState NeedSyncUp(string realmId, RequestType[] requestTypes, bool refresh);
    }
}
