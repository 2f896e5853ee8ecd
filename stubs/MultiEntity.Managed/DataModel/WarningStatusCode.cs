// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    public enum WarningStatusCode
    {
        None = 0,
        WARNING_NONE = 0,
        WARNING_RELATION_NOT_FOUND = 1
    }
}
