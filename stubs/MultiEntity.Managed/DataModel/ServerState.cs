// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    public enum ServerState
    {
        IN_SYNC = 0,
        NEEDS_SYNC_UP = 1
    }
}
