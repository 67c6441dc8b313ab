/*
 * Declares one state's payroll tax settings as an aggregate root: registration and group numbers,
 * a rate, wage and deduction amounts, other amounts, and the ids of the payroll categories counted
 * as taxable wages.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>The employer's payroll tax settings for one state, with the payroll categories it counts as taxable wages.</summary>
    public interface IStatePayrollTax : IAggregateRoot
    {
        StateAndTerritory State { get; set; }
        string RegistrationNumber { get; set; }
        string GroupNumber { get; set; }
        decimal PayrollTaxRatePercentage { get; set; }
        decimal TaxableWagesExceedAmount { get; set; }
        decimal TaxableWagesExceptionAmount { get; set; }
        decimal DeductionReducedByAmount { get; set; }
        decimal DeductionReducedForEveryAmount { get; set; }
        decimal ContractorsPayments { get; set; }
        decimal FringeBenefits { get; set; }
        decimal OtherFees { get; set; }
        /// <summary>
        /// The setter swaps in a whole new list, so callers may replace it rather than edit the
        /// existing one.
        /// </summary>
        List<int> TaxablePayrollCategoryIds { get; set; }
    }
}
