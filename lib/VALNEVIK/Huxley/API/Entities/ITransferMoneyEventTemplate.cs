using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A recurring transfer, recorded again from its accounts and amount; its id is the schedule's action id.</summary>
    public interface ITransferMoneyEventTemplate : IBusinessObject
    {
        decimal Amount { get; set; }
        string Memo { get; set; }
        int? AccountFromId { get; set; }
        int? AccountToId { get; set; }
        bool UseCustomNumber { get; set; }
        string CustomNumber { get; set; }
    }
}
