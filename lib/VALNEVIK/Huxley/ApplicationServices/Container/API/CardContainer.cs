using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public class CardContainer : ICardContainer
    {
        public bool SetAllTransactionAsTaxablePaymentsReporting { get; set; }
        public IEnumerable<IEmployeePayrollCategoryRegisters> EmployeePayrollCategoryRegisters { get; set; }
        public bool ShouldResetPayHistory { get; set; }
        public bool IsStpPhase2 { get; set; }
    }
}
