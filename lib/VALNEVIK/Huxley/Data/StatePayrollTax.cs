/*
 * Payroll tax settings for one state or territory: registration and group numbers, a percentage
 * rate, amounts for the taxable wages threshold and for reducing the deduction, contractor
 * payments, fringe benefits, other fees, and the ids of the payroll categories counted as taxable,
 * a list that starts empty.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.Data
{
    public class StatePayrollTax : IStatePayrollTax
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public StateAndTerritory State { get; set; }
        public string RegistrationNumber { get; set; }
        public string GroupNumber { get; set; }
        public decimal PayrollTaxRatePercentage { get; set; }
        public decimal TaxableWagesExceedAmount { get; set; }
        public decimal TaxableWagesExceptionAmount { get; set; }
        public decimal DeductionReducedByAmount { get; set; }
        public decimal DeductionReducedForEveryAmount { get; set; }
        public decimal ContractorsPayments { get; set; }
        public decimal FringeBenefits { get; set; }
        public decimal OtherFees { get; set; }
        public List<int> TaxablePayrollCategoryIds { get; set; } = new List<int>();
    }
}
