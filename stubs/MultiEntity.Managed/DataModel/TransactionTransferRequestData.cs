// Stand-in for the host's multi-entity library (MultiEntity.Managed): the data model of the documents exchanged between company files.
namespace MultiEntity.Managed.DataModel
{
    public partial class TransactionTransferRequestData : BaseRequest
    {
        public string Amount { get; set; }
        public string CurrencyType { get; set; }
        public string TxnRecipientName { get; set; }
        public string TxnDate { get; set; }
    }
}
