// Stand-in for the host's multi-entity library (MultiEntity.Managed): a file held in memory until it is sent.
namespace MultiEntity.Managed.FileManager
{
    public partial class InMemoryFile : IFile
    {
        public string Name { get; set; }
        public string MetaData { get; set; }
        public byte[] Data { get; set; }
    }
}
