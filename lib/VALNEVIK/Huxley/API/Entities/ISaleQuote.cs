using System;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface ISaleQuote : IBusinessEventBase
    {
        DateTime DateOccurred { get; }
        decimal TotalAmount { get; }
        ICreditTerms CreditTerms { get; }
    }
}
