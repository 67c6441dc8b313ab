using System;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface ISaleOrder : IBusinessEventBase
    {
        DateTime DateOccurred { get; }
        decimal TotalAmount { get; }
        ICreditTerms CreditTerms { get; }
        /// <summary>What is still to be paid on the order.</summary>
        decimal BalanceDue { get; }
    }
}
