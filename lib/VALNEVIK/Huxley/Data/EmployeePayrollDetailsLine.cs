/*
 * A single line class that stands for every kind of standard-pay line. Its kind lives in
 * PayrollCategoryType and IsUserDefined, and each kind-specific category id is an alias of
 * PayrollCategoryId that JSON skips. Unlike the EmployeePay line subclasses, these setters leave
 * PayrollCategoryType alone, so whoever creates a line must set the kind. For example, setting
 * TaxPayrollCategoryId to 12 on a line typed as wages leaves a wages line with category 12.
 */
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A line of an employee's standard pay, of whichever kind its PayrollCategoryType tells.</summary>
    public class EmployeePayrollDetailsLine : IEmployeePayrollDetailsSalaryLine, IEmployeePayrollDetailsHourlyLine, IEmployeePayrollDetailsTaxLine, IEmployeePayrollDetailsDeductionLine, IEmployeePayrollDetailsUserDefinedDeductionLine, IEmployeePayrollDetailsExpenseLine, IEmployeePayrollDetailsEntitlementLine, IEmployeePayrollDetailsUserDefinedEntitlementLine, IEmployeePayrollDetailsSuperannuationExpenseLine, IEmployeePayrollDetailsUserDefinedSuperannuationExpenseLine, IEmployeePayrollDetailsSuperannuationDeductionBeforeTaxLine, IEmployeePayrollDetailsUserDefinedSuperannuationDeductionBeforeTaxLine, IEmployeePayrollDetailsSuperannuationDeductionAfterTaxLine, IEmployeePayrollDetailsUserDefinedSuperannuationDeductionAfterTaxLine
    {
        public int Id { get; set; }
        /// <summary>
        /// Id zero marks a line that has not been saved yet.
        /// </summary>
        public bool IsNew => Id == 0;
        public int PayrollCategoryId { get; set; }
        /// <summary>
        /// The only field that tells which kind this line really is, because a type test against
        /// any of the implemented interfaces always succeeds.
        /// </summary>
        public PayrollCategoryType PayrollCategoryType { get; set; }
        public bool IsUserDefined { get; set; }
        public bool IsHourly { get; set; }
        public decimal Hours { get; set; }
        public decimal Amount { get; set; }
        public decimal Rate { get; set; }

        /// <summary>
        /// Every alias reads and writes the same field, so setting any one of them changes all the
        /// others.
        /// </summary>
        [JsonIgnore]
        public int DeductionPayrollCategoryId
        {
            get { return PayrollCategoryId; }
            set { PayrollCategoryId = value; }
        }

        [JsonIgnore]
        public int EntitlementPayrollCategoryId
        {
            get { return PayrollCategoryId; }
            set { PayrollCategoryId = value; }
        }

        [JsonIgnore]
        public int ExpensePayrollCategoryId
        {
            get { return PayrollCategoryId; }
            set { PayrollCategoryId = value; }
        }

        [JsonIgnore]
        public int HourlyWagesPayrollCategoryId
        {
            get { return PayrollCategoryId; }
            set { PayrollCategoryId = value; }
        }

        [JsonIgnore]
        public int SalaryWagesPayrollCategoryId
        {
            get { return PayrollCategoryId; }
            set { PayrollCategoryId = value; }
        }

        [JsonIgnore]
        public int SuperannuationDeductionAfterTaxPayrollCategoryId
        {
            get { return PayrollCategoryId; }
            set { PayrollCategoryId = value; }
        }

        [JsonIgnore]
        public int SuperannuationDeductionBeforeTaxPayrollCategoryId
        {
            get { return PayrollCategoryId; }
            set { PayrollCategoryId = value; }
        }

        [JsonIgnore]
        public int SuperannuationExpensePayrollCategoryId
        {
            get { return PayrollCategoryId; }
            set { PayrollCategoryId = value; }
        }

        [JsonIgnore]
        public int TaxPayrollCategoryId
        {
            get { return PayrollCategoryId; }
            set { PayrollCategoryId = value; }
        }
    }
}
