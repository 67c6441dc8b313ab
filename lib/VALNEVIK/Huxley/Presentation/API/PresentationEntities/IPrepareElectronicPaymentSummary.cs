using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A payment made into the electronic clearing account that is still to be paid out of the bank.</summary>
    public interface IPrepareElectronicPaymentSummary
    {
        ElectronicPaymentTypes ElectronicPaymentType { get; }
        int BusinessEventId { get; }
        int AccountID { get; }
        DateTime Date { get; }
        string EventId { get; }
        string Memo { get; }
        decimal Amount { get; }
    }
}
