// Stand-in for the host's multi-entity library (MultiEntity.Managed): the kind of a document, told by its file name.
namespace MultiEntity.Managed.QueryHelper
{
    using System.Collections.Generic;
    using System.Linq;
    using MultiEntity.Managed.DataModel;

    public partial class FDPQueryHelper
    {
        // the file names the plug-in gives its documents, and those of the kinds that QuickBooks sends
        internal static readonly Dictionary<string, RequestType> FileNames = new Dictionary<string, RequestType>
        {
            { "relation_create_req.json", RequestType.RELATION_CREATE_REQUEST },
            { "relation_create_resp.json", RequestType.RELATION_CREATE_RESPONSE },
            { "relation_delete_req.json", RequestType.RELATION_DELETE_REQUEST },
            { "transaction_transfer_req.json", RequestType.TRANSACTION_REQUEST },
            { "transaction_transfer_resp.json", RequestType.TRANSACTION_RESPONSE },
            { "transaction_user_direct.json", RequestType.TXN_USER_DIRECT },
            { "relation_update.json", RequestType.RealmReset },
        };

        /// <summary>The kind of the document of that file name; 0 when it is none of them.</summary>
        public RequestType GetRequestType(string fileName)
        {
            return fileName != null && FileNames.TryGetValue(fileName, out RequestType type) ? type : default(RequestType);
        }

        internal static string FileName(RequestType type)
        {
            return FileNames.First(name => name.Value == type).Key;
        }
    }
}
