/*
 * Holds one employee's payroll record as an aggregate root: how the employee is paid and how
 * often, rates, tax table, superannuation fund, employment classification and status, and where
 * pay slips go. Two child lists hang off it, the standard pay lines and the entitlement accruals.
 * Every member is a plain get/set, so the interface itself enforces no link between PayBasis and
 * which of salary or rate is filled.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>An employee's payroll details: how and how often the employee is paid, tax, and the standard pay lines.</summary>
    public interface IEmployeePayrollDetails : IAggregateRoot
    {
        int EmployeeId { get; set; }
        EmployeePayBasis PayBasis { get; set; }
        FrequencyOfPay PayFrequency { get; set; }
        decimal AnnualSalary { get; set; }
        decimal HourlyRate { get; set; }
        /// <summary>
        /// Nullable, unlike the salary and the rate, so "no weekly hours given" is kept apart from
        /// zero hours.
        /// </summary>
        decimal? HoursInWeeklyPayPeriod { get; set; }
        int? TaxTableId { get; set; }
        StpEmploymentBasis StpEmploymentBasis { get; set; }
        EmploymentCategory EmploymentCategory { get; set; }
        EmploymentStatus EmploymentStatus { get; set; }
        PaySlipDeliveryOptions PaySlipDelivery { get; set; }
        string PaySlipEmail { get; set; }
        VALNEVIK.Huxley.API.Entities.Gender EmployeeGender { get; set; }
        System.DateTime? DateOfBirth { get; set; }
        int? EmploymentClassificationId { get; set; }
        int? SuperannuationFundId { get; set; }
        string SuperannuationFundMembershipNumber { get; set; }
        string TaxFileNumber { get; set; }
        /// <summary>
        /// Both lists are settable, so a caller can replace a whole collection or set it to null
        /// rather than only add lines.
        /// </summary>
        List<IEmployeePayrollDetailsLineBase> StandardPay { get; set; }
        List<IEmployeePayrollDetailsEntitlementAccrual> EntitlementAccruals { get; set; }
    }
}
