using System.Collections.Generic;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>One employee's pay in a pay run being processed: how it is paid and its lines.</summary>
    public interface IEmployeePaymentTemplate
    {
        int EmployeeId { get; set; }
        PaymentMethodEmployee PaymentMethod { get; set; }
        string StatementText { get; set; }
        string Address { get; set; }
        List<IEmployeePaymentTemplateLineBase> Lines { get; set; }
        IDictionary<int, IEmployeePaymentTemplateAllocation> EmployeePaymentTemplateAllocations { get; }
    }
}
