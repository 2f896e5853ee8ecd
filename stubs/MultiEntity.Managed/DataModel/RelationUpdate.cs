// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    // A partner's new realm id (its company file was reset to another realm).
    public partial class RelationUpdate : BaseRequest
    {
        public string UpdatedRealmId { get; set; }
    }
}
