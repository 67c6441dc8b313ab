/*
 * Holds an employee's payroll setup: pay basis, frequency and rates, tax and super settings,
 * employment and payslip options, standard pay lines and entitlement carry-overs. The three
 * read-only projections are computed from these fields on every access and left out of JSON. So
 * they are never stored and always follow the current StandardPay.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>An employee's payroll details; the categories the employee is paid by are those of the standard pay lines.</summary>
    public class EmployeePayrollDetails : IEmployeePayrollDetails, IEmployeePayrollDetailsLookup, VALNEVIK.Huxley.API.Projections.IEmployeePayrollDetailProjection
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public int EmployeeId { get; set; }
        public int? TerminationDetailsId { get; set; }
        public EmployeePayBasis PayBasis { get; set; }
        public FrequencyOfPay PayFrequency { get; set; }
        public decimal AnnualSalary { get; set; }
        public decimal HourlyRate { get; set; }
        public decimal? HoursInWeeklyPayPeriod { get; set; }
        public int? TaxTableId { get; set; }
        public int WagesExpenseAccountId { get; set; }
        public StpEmploymentBasis StpEmploymentBasis { get; set; }
        public EmploymentCategory EmploymentCategory { get; set; }
        public EmploymentStatus EmploymentStatus { get; set; }
        public PaySlipDeliveryOptions PaySlipDelivery { get; set; }
        public string PaySlipEmail { get; set; }
        public VALNEVIK.Huxley.API.Entities.Gender EmployeeGender { get; set; }
        public System.DateTime? DateOfBirth { get; set; }
        public int? EmploymentClassificationId { get; set; }
        public int? SuperannuationFundId { get; set; }
        public string SuperannuationFundMembershipNumber { get; set; }
        public string TaxFileNumber { get; set; }
        public List<IEmployeePayrollDetailsLineBase> StandardPay { get; set; } = new List<IEmployeePayrollDetailsLineBase>();
        public List<IEmployeePayrollDetailsEntitlementAccrual> EntitlementAccruals { get; set; } = new List<IEmployeePayrollDetailsEntitlementAccrual>();

        [JsonIgnore]
        public FrequencyOfPay PaymentFrequency => PayFrequency;

        [JsonIgnore]
        public List<int> PayrollCategoryIds => StandardPay.Select(l => l.PayrollCategoryId).ToList();

        [JsonIgnore]
        public List<int> UserDefinedPayrollCategoryIds => StandardPay.Where(l => l.IsUserDefined).Select(l => l.PayrollCategoryId).ToList();
    }
}
