// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    public enum RelationType
    {
        ACCOUNTS_PAYABLE_RECEIVABLE = 1
    }
}
