// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    public partial class RelationCreateData : BaseRequest
    {
        public RelationCreateData(string srcRealmId, RelationType relationType, string companyName)
        {
            SrcRealmId = srcRealmId;
            RelationType = relationType;
            CompanyName = companyName;
        }

        public RelationType RelationType { get; set; }
        public string CompanyName { get; set; }
    }
}
