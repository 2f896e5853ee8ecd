// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    // A partner's answer to a request; the spellings of one answer share its value.
    public enum RequestStatus
    {
        Approved = 1,
        REQUESTSTATUS_APPROVE = 1,
        Success = 1,
        Rejected = 2,
        REQUESTSTATUS_DENY = 2,
        Deny = 2
    }
}
