// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    public partial class MultiEntityMetaData
    {
        public RequestType RequestType { get; set; }
        public string RequestID { get; set; }

        public static MultiEntityMetaData CreateInstance(RequestType requestType, string requestId)
        {
            return new MultiEntityMetaData { RequestType = requestType, RequestID = requestId };
        }
    }
}
