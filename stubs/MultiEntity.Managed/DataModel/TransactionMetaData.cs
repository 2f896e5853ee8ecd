// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    public partial class TransactionMetaData : MultiEntityMetaData
    {
        public short TxnType { get; set; }
        public string Action { get; set; }
        public string ActionSubType { get; set; }

        public static TransactionMetaData CreateInstance(RequestType requestType, string requestId, short txnType)
        {
            return new TransactionMetaData { RequestType = requestType, RequestID = requestId, TxnType = txnType };
        }
    }
}
