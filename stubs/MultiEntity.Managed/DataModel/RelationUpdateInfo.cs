// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    using System.Collections.Generic;

    public partial class RelationUpdateInfo
    {
        public RelationUpdateInfo(string oldRealmId, string updatedRealmId, List<string> partnerRealmIds)
        {
            OldRealmId = oldRealmId;
            UpdatedRealmId = updatedRealmId;
            PartnerRealmIds = partnerRealmIds;
        }

        public string OldRealmId { get; set; }
        public string UpdatedRealmId { get; set; }
        public List<string> PartnerRealmIds { get; set; }
    }
}
