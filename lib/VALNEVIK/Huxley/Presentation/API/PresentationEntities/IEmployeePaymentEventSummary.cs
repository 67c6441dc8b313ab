using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A recorded pay as a row of the pay slip and single touch payroll lists: its number, the employee paid, the date and net pay.</summary>
    public interface IEmployeePaymentEventSummary
    {
        int Id { get; }
        string EventId { get; }
        string Payee { get; }
        DateTime PaymentDate { get; }
        decimal Amount { get; }
        Guid Uid { get; }
        string EmailAddress { get; }
        string Subject { get; }
        string Message { get; }
    }
}
