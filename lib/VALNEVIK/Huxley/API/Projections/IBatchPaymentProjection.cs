using System;

namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>A batch of superannuation payments sent to the super payment service, as the payments list shows it.</summary>
    public interface IBatchPaymentProjection : IBatchPaymentStatusProjection
    {
        DateTime DateOccurred { get; set; }
        string EventIdentifier { get; set; }
        decimal Amount { get; set; }
    }
}
