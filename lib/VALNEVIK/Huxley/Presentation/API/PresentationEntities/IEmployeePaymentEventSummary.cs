using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A recorded pay as a row of the single touch payroll lists.</summary>
    public interface IEmployeePaymentEventSummary
    {
        int Id { get; }
        string EventId { get; }
    }
}
