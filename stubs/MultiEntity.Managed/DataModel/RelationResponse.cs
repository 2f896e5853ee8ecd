// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    public partial class RelationResponse : BaseRequest
    {
        public RelationResponse(string srcRealmId, RequestStatus statusCode)
        {
            SrcRealmId = srcRealmId;
            StatusCode = statusCode;
        }

        public RequestStatus StatusCode { get; set; }
    }
}
