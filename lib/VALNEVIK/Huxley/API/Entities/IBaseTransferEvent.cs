using System;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A transaction that moves money to or from a card through an account: a bill or a payment.</summary>
    public interface IBaseTransferEvent : IBusinessObject
    {
        int? AccountId { get; set; }
        int? CardId { get; set; }
        DateTime DateOccurred { get; set; }
        int? ForeignCurrencyId { get; set; }
        string ForeignCurrencyCode { get; set; }
    }
}
