// Stand-in for the host's multi-entity library (MultiEntity.Managed): a file handed to the document exchange.
namespace MultiEntity.Managed.FileManager
{
    public partial interface IFile
    {
        string Name { get; set; }
        string MetaData { get; set; }
        byte[] Data { get; set; }
    }
}
