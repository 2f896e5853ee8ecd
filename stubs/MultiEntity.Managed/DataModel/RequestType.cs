// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    // The kind of a document; 0 is none.
    public enum RequestType
    {
        RELATION_CREATE_REQUEST = 1,
        RELATION_CREATE_RESPONSE = 2,
        RELATION_DELETE_REQUEST = 3,
        TRANSACTION_REQUEST = 4,
        TRANSACTION_RESPONSE = 5,
        TXN_USER_DIRECT = 6,
        RealmReset = 7
    }
}
