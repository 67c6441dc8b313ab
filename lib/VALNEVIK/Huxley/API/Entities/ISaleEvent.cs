using System;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface ISaleEvent : IBusinessEventBase
    {
        int? CardId { get; set; }
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        string CustomerPO { get; set; }
        decimal TotalAmount { get; set; }
        int? TaxCodeId { get; set; }
        int? AccountId { get; set; }
        ICreditTerms CreditTerms { get; }
        bool IsOpen { get; }
        bool IsHistorical { get; }
        bool CanApplySurcharge { get; set; }
    }
}
