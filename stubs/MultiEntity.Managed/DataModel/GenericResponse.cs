// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    public partial class GenericResponse
    {
        public StatusCode StatusCode { get; set; }
        public string Message { get; set; }
    }
}
