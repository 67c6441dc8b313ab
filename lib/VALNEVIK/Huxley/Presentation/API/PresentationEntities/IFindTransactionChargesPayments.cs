using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A charge to or a payment against one invoice or bill.</summary>
    public interface IFindTransactionChargesPayments
    {
        int BusinessEventId { get; }
        string Src { get; }
        string IdNumber { get; }
        DateTime Date { get; }
        string Memo { get; }
        decimal Charge { get; }
        decimal Payment { get; }
        bool IsVoid { get; }
    }
}
