using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A card with what is saved along with it.</summary>
    public interface ICardContainer : IObjectContainer
    {
        bool SetAllTransactionAsTaxablePaymentsReporting { get; set; }
        IEnumerable<IEmployeePayrollCategoryRegisters> EmployeePayrollCategoryRegisters { get; }
        bool ShouldResetPayHistory { get; set; }
        bool IsStpPhase2 { get; }
    }
}
