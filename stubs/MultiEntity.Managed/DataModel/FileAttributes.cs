// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    // A stored document's name, id and time of its last change (Unix seconds).
    public partial class FileAttributes
    {
        public FileAttributes(string name, string id, long unixUnmodifiedSince, string eTag = "", NameValue[] tags = null)
        {
            Name = name;
            Id = id;
            UnixUnmodifiedSince = unixUnmodifiedSince;
        }

        public string Name { get; set; }
        public string Id { get; set; }
        public long UnixUnmodifiedSince { get; set; }
    }
}
