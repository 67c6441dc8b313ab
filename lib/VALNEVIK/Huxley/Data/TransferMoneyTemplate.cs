using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class TransferMoneyTemplate : ITransferMoneyEventTemplate
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public decimal Amount { get; set; }
        public string Memo { get; set; }
        public int? AccountFromId { get; set; }
        public int? AccountToId { get; set; }
        public bool UseCustomNumber { get; set; }
        public string CustomNumber { get; set; }
    }
}
