using System;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface IPurchaseQuote : IBusinessEventBase
    {
        DateTime DateOccurred { get; }
        decimal TotalAmount { get; }
        ICreditTerms CreditTerms { get; }
    }
}
