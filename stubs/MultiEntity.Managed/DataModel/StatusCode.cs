// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    // The spellings of one outcome share its value; 1 is success, as the native functions answer it.
    public enum StatusCode
    {
        FAIL = 0,
        FAILURE = 0,
        Error = 0,
        SUCCESS = 1,
        STATUS_SUCCESS = 1,
        STATUSCODE_SUCCESS = 1,
        Success = 1,
        ERR = 2,
        STATUSCODE_EXCEPTION = 2,
        QBExceptionError = 2,
        STATUS_UNKNOWN_ERROR = 2,
        ERR_INVALID_INPUT = 3,
        STATUSCODE_INVALIDDATA = 3,
        ERR_NOT_INITIALIZED = 4,
        NotAuthorized = 5,
        USER_HAS_NO_ACCESS = 5,
        AUTHENTICATION_ERROR = 6,
        ALREADY_EXISTING = 7,
        RELATION_EXISTS = 7,
        TRANSACTION_ALREADY_EXISTING = 7,
        FILE_BUSY = 8,
        RelationInfoNotFound = 9,
        GET_RELATION_FAIL = 10
    }
}
