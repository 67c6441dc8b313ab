using System;

namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>A payment as listed for linking a document to it.</summary>
    public interface IPaymentEventProjection
    {
        int Id { get; }
        string EventUid { get; }
        Guid? LifecycleUid { get; }
        DateTime DateOccurred { get; }
        string EventId { get; }
        string PayeeName { get; }
        string Memo { get; }
        decimal Amount { get; }
        bool HasDocument { get; }
    }
}
