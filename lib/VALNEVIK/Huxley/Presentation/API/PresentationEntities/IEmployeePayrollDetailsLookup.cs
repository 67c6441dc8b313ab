namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An employee's payroll details row; a set termination id marks a terminated employee.</summary>
    public interface IEmployeePayrollDetailsLookup : ILookupKey
    {
        int EmployeeId { get; }
        int? TerminationDetailsId { get; }
        VALNEVIK.Huxley.API.Entities.PayrollAU.FrequencyOfPay PaymentFrequency { get; }
    }
}
