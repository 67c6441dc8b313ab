using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.API.DTO
{
    /// <summary>Which employees a pay run pays.</summary>
    public interface IPayRunFilter
    {
        EmployeePaymentFrequency PaymentFrequency { get; set; }
    }
}
