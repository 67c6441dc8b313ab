using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.API.DTO
{
    /// <summary>Which employees a pay run pays: all of a pay frequency, or one employee.</summary>
    public interface IPayRunFilter
    {
        EmployeePaymentFrequency PaymentFrequency { get; set; }
        int ProcessEmployeeOption { get; set; }
        int? EmployeeId { get; set; }
    }
}
