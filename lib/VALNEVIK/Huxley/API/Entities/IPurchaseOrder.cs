using System;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface IPurchaseOrder : IBusinessEventBase
    {
        DateTime DateOccurred { get; }
        decimal TotalAmount { get; }
        ICreditTerms CreditTerms { get; }
        int? CardId { get; set; }
        int? AccountId { get; set; }
    }
}
