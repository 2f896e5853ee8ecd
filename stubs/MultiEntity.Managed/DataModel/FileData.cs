// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    // A document: its metadata and data (JSON), and where it is stored once the exchange has it.
    public partial class FileData
    {
        public FileAttributes fileAttribute { get; set; }
        public string metaData { get; set; }
        public string data { get; set; }
    }
}
