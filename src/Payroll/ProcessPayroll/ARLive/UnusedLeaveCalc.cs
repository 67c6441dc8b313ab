/*
 * Works out the unused leave hours for one employee payroll detail record and one payroll category
 * during a pay run. The constructor takes the ids and lookup maps from pay run reference data. The
 * calculation method finds parent categories whose linked hourly wages category is this one, adds
 * their carry-over and as-of balances for the pay run's payroll year, then adds entitlement hours
 * and wages hours from the payment template lines. SumBalance nets these figures, and
 * IsLeaveOverused reports a negative result. Totals are added to, never reset, so running the
 * calculation twice on one instance counts the hours twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public class UnusedLeaveCalc : IUnusedLeaveCalc
    {
        private List<int> _linkedAccountList;
        private readonly int _payrollCategoryId;
        private readonly int _employeePayrollDetailRecordId;
        private readonly IDictionary<int, IEmployeePayrollDetailsEntitlementAccrualProjection> _employeePayrollDetailsEntitlementAccrual;
        private readonly IDictionary<int, ILinkedPayrollCategoryMapProjection> _linkedPayrollCategoryMap;
        private int _currentPayrollYear;

        /// <summary>
        /// A balance of exactly zero is not overused; only a negative sum is.
        /// </summary>
        public bool IsLeaveOverused 
        {
            get { return SumBalance < 0; }
        }

        public decimal SumBalance
        {
            get
            {
                // Example: carry-over 8, as-of 10, entitlement 4, wages 20 and changes null give 8
                // + 10 + 4 − 20 − 0 = 2, which is not overused.
                return CarryOverHour + AsOfBalanceHour + EntitlementBalanceHour - WagesBalanceHour -
                       (CurrentChangesAmount ?? 0);
            }
        }

        /// <summary>
        /// Null until the first matching linked hourly wages line; a category is added once per
        /// matching line, so repeats are possible.
        /// </summary>
        public List<int> LinkedAccountList
        {
            get { return _linkedAccountList; }
            set { _linkedAccountList = value; }
        }

        public decimal CarryOverHour { get; internal set; }
        public decimal AsOfBalanceHour { get; internal set; }
        public decimal EntitlementBalanceHour { get; internal set; }
        public decimal WagesBalanceHour { get; internal set; } 
        public decimal? CurrentChangesAmount { get; private set; }

        public UnusedLeaveCalc()
        {
            
        }

        /// <summary>
        /// All four hour totals start at zero; the ids and both lookup maps come from the
        /// unused-leave item and the reference data.
        /// </summary>
        public UnusedLeaveCalc(IUnUsedLeave unUsedLeave, IPayRunReferenceDataContainer referenceData)
        {
            CarryOverHour = 0;
            AsOfBalanceHour = 0;
            EntitlementBalanceHour = 0;
            WagesBalanceHour = 0;
            _payrollCategoryId = unUsedLeave.PayrollCategoryId;
            _employeePayrollDetailRecordId = unUsedLeave.EmployeePayrollDetailRecordId;
            _employeePayrollDetailsEntitlementAccrual = referenceData.EmployeePayrollDetailsEntitlementAccrual;
            _linkedPayrollCategoryMap = referenceData.LinkedPayrollCategoryMap;
            _currentPayrollYear = referenceData.PayrollSettings.CurrentYear;
        }

        /// <summary>
        /// An empty list adds nothing. Otherwise only accrual rows that match all three conditions
        /// are summed onto the existing totals: the payroll year of payRunDate, an entitlement
        /// category in the list, and this employee detail record.
        /// </summary>
        public void SetCarryOverHourAndAsOfBalance(List<int> linkedpayrollCategoryMap, DateTime payRunDate)
        {
            if (linkedpayrollCategoryMap.Any())
            {
                var payRunYear = DateUtility.GetPayrollYear(payRunDate);
                var entitlementProjections = _employeePayrollDetailsEntitlementAccrual.Where(
                    x => x.Value.PayrollYear == payRunYear
                         && linkedpayrollCategoryMap.Contains(x.Value.EntitlementPayrollCategoryId)
                         && x.Value.EmployeePayrollDetailsId == _employeePayrollDetailRecordId).ToList();
                CarryOverHour += entitlementProjections.Sum(x => x.Value.CarryOver);
                AsOfBalanceHour += entitlementProjections.Sum(x => x.Value.AsOfBalance);
            }
        }

        public void CalculateUnusedLeave_ForFinancialAndHourlyLineAndWasNotUnderPayrollTaxCategory(IEmployeePaymentTemplate employeePaymentTemplate, decimal? currentChangesAmount, DateTime payRunDate)
        {
            // Parents are the categories whose linked hourly wages category is the one being
            // calculated.
            var linkedpayrollCategoryMap = _linkedPayrollCategoryMap.Where(x => x.Value.LinkedHourlyWagesPayrollCategoryId == _payrollCategoryId).Select(x => x.Value.ParentPayrollCategoryId).ToList();
            SetCarryOverHourAndAsOfBalance(linkedpayrollCategoryMap, payRunDate);
            foreach (var employeePaymentTemplateLineBase in employeePaymentTemplate.Lines)
            {
                var etLine = employeePaymentTemplateLineBase as IEmployeePaymentTemplateEntitlementLine;
                if (etLine != null)
                {
                    // An entitlement line counts if it is for this category and also if it is for
                    // a linked parent; the two checks are separate.
                    if (etLine.EntitlementPayrollCategoryId == _payrollCategoryId)
                    {
                        EntitlementBalanceHour = EntitlementBalanceHour + etLine.Hours;
                    }
                    if (linkedpayrollCategoryMap.Any())
                    {
                        if (linkedpayrollCategoryMap.Contains(etLine.EntitlementPayrollCategoryId))
                        {
                            EntitlementBalanceHour = EntitlementBalanceHour + etLine.Hours;
                        }
                    }
                }

                var hwLine = employeePaymentTemplateLineBase as IEmployeePaymentTemplateHourlyWagesLine;
                if (hwLine != null)
                {
                    // With no linked parents, hourly wages lines add nothing to WagesBalanceHour.
                    if (linkedpayrollCategoryMap.Any())
                    {
                        // For each line, this rebuilds the set of hourly wages categories linked
                        // to the parents. A line in that set is recorded in LinkedAccountList and
                        // adds its hours.
                        if (_linkedPayrollCategoryMap.Where(x => linkedpayrollCategoryMap.Contains(x.Value.ParentPayrollCategoryId)).Select(x => x.Value.LinkedHourlyWagesPayrollCategoryId).ToList().Contains(hwLine.HourlyWagesPayrollCategoryId))
                        {
                            if (_linkedAccountList == null)
                                _linkedAccountList = new List<int>();
                            _linkedAccountList.Add(hwLine.HourlyWagesPayrollCategoryId);
                            WagesBalanceHour = WagesBalanceHour + hwLine.Hours;
                        }
                        else if (hwLine.HourlyWagesPayrollCategoryId == _payrollCategoryId)
                        {
                            WagesBalanceHour = WagesBalanceHour + hwLine.Hours;
                        }
                    }
                    // A line whose category is itself one of the parents also adds its hours,
                    // unless it is this category.
                    if (linkedpayrollCategoryMap.Any())
                    {
                        if (linkedpayrollCategoryMap.Contains(hwLine.HourlyWagesPayrollCategoryId))
                        {
                            if (hwLine.HourlyWagesPayrollCategoryId != _payrollCategoryId)
                                WagesBalanceHour = WagesBalanceHour + hwLine.Hours;
                        }
                    }

                }
            }
        }


    }
}
