// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    // How a document is filed with the exchange: its name and kind.
    public partial class FDPDocumentMetaData
    {
        public FDPDocumentMetaData(string name, string type, bool encrypted, NameValue[] tags)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; set; }
        public string Type { get; set; }
    }
}
