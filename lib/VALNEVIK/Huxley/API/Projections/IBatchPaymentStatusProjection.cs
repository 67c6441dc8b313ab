using System;
using VALNEVIK.Huxley.API.MSuper;

namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>A batch payment's id at the super payment service and its status.</summary>
    public interface IBatchPaymentStatusProjection
    {
        Guid BatchPaymentId { get; set; }
        BatchPaymentStatus Status { get; set; }
    }
}
