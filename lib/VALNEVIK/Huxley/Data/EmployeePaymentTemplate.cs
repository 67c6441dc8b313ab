/*
 * One employee's pay template: payment method, statement text, address, lines and allocations,
 * with both collections starting empty.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;

namespace VALNEVIK.Huxley.Data
{
    public class EmployeePaymentTemplate : IEmployeePaymentTemplate
    {
        public int EmployeeId { get; set; }
        public PaymentMethodEmployee PaymentMethod { get; set; }
        public string StatementText { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// Holds lines of any kind behind the base interface; EmployeePayLine.Records replaces them
        /// with records in place.
        /// </summary>
        public List<IEmployeePaymentTemplateLineBase> Lines { get; set; } = new List<IEmployeePaymentTemplateLineBase>();
        public IDictionary<int, IEmployeePaymentTemplateAllocation> EmployeePaymentTemplateAllocations { get; set; } = new Dictionary<int, IEmployeePaymentTemplateAllocation>();
    }
}
