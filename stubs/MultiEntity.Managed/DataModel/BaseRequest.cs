// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    // What every document's data carries: the realm of the company file that sent it.
    public partial class BaseRequest
    {
        public string SrcRealmId { get; set; }
    }
}
