// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    // A relation's state in the company file (the plug-in's RELATIONSTATE and FDPRelationshipStates share these values).
    public enum RelationState
    {
        RS_APPROVED = 1,
        RS_REJECTED = 2
    }
}
