using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.API.DTO
{
    /// <summary>Which employees a pay run pays: all of a pay frequency, or one employee; narrowed by employment basis and status and the employees' custom list values.</summary>
    public interface IPayRunFilter
    {
        EmployeePaymentFrequency PaymentFrequency { get; set; }
        int ProcessEmployeeOption { get; set; }
        int? EmployeeId { get; set; }
        PayrollEmploymentType EmploymentBasis { get; set; }
        PayrollEmploymentStatus EmploymentStatus { get; set; }
        int? CustomList1ValueId { get; set; }
        int? CustomList2ValueId { get; set; }
        int? CustomList3ValueId { get; set; }
    }
}
