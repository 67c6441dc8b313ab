using System;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Money moved from one account to another: the from account is credited and the to account debited.</summary>
    public interface ITransferMoneyEvent : IBusinessEventBase
    {
        new string EventId { get; set; }
        DateTime DateOccurred { get; set; }
        DateTime? TransferDate { get; set; }
        decimal Amount { get; set; }
        string Memo { get; set; }
        int? AccountFromId { get; set; }
        int? AccountToId { get; set; }
        int? FromAccountId { get; }
        int? ToAccountId { get; }
    }
}
