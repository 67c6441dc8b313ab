using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Services.PayrollAU;
using PayrollValidationCodes = VALNEVIK.Huxley.API.Payroll.ValidationCodes;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.DTO;
using VALNEVIK.Huxley.API.Projections;
using VALNEVIK.Huxley.ApplicationServices.Payroll;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The checks of a pay run: its parameters and each employee's pay.</summary>
    public class PayRunValidationService : IPayRunValidationService
    {
        public PayRunValidationService(CompanyFileDatabase database)
        {
        }

        /// <summary>A custom list value the filter chooses must still be in the company file.</summary>
        public IEnumerable<IValidationResult> Validate(IPayRunFilter filter, IPayRunValidationReferenceData referenceData)
        {
            foreach (var id in new[] { filter.CustomList1ValueId, filter.CustomList2ValueId, filter.CustomList3ValueId }.Where(i => i.HasValue && referenceData.CustomListValues?.ContainsKey(i.Value) != true))
            {
                yield return new ValidationResult(Severity.Error, "CustomListValue", "The custom list value chosen no longer exists.", 0, filter);
            }
        }

        /// <summary>
        /// An employee's pay is refused when the employee's card is gone or inactive, the employee
        /// was terminated, a line's payroll category is gone, or it is paid electronically to a bank
        /// account with no account number; a pay that comes to less than nothing, or to nothing, or a
        /// line whose job allocations do not add up to its amount, is warned of.
        /// </summary>
        public IEnumerable<IValidationResult> ValidateAggregate(IEmployeePaymentTemplate template, IPayRunValidationReferenceData referenceData)
        {
            var id = template.EmployeeId;
            if (referenceData.Cards == null || !referenceData.Cards.TryGetValue(id, out var card))
            {
                yield return Result(Severity.Error, PayrollValidationCodes.EmployeePaymentTemplateEmployeeDoesNotExist, string.Format(Languages.SelectEditEmployeesPay_EmployeeDoesNotExist, string.Empty), template, id);
                yield break;
            }
            if (!card.IsVisible)
            {
                yield return Result(Severity.Error, PayrollValidationCodes.EmployeePaymentTemplateEmployeeInactive, Languages.Enum_ValidationCodes_EmployeePaymentTemplate_EmployeeInactive, template, id);
            }
            if (referenceData.EmployeePayrollDetails?.Values.Any(d => d.EmployeeId == id && d.TerminationDetailsId.HasValue) == true)
            {
                yield return Result(Severity.Error, PayrollValidationCodes.EmployeePaymentTemplateEmployeeTerminated, Languages.Enum_ValidationCodes_EmployeePaymentTemplate_EmployeeTerminated, template, id);
            }
            foreach (var line in template.Lines.OfType<IEmployeePaymentTemplateLine>().Where(l => referenceData.PayrollCategories?.ContainsKey(l.PayrollCategoryId) != true))
            {
                yield return Result(Severity.Error, PayrollValidationCodes.EmployeePaymentTemplateLinePayrollCategoryDoesNotExists, string.Format(Languages.SelectEditEmployeesPay_PayrollCategoryDoesNotExist, line.PayrollCategoryId, string.Empty), template, id, line.PayrollCategoryId);
            }
            if (template.PaymentMethod == PaymentMethodEmployee.ElectronicPayment && template.EmployeePaymentTemplateAllocations.Values.Any(a => string.IsNullOrWhiteSpace(a.BankingDetails?.AccountNumber)))
            {
                yield return Result(Severity.Error, PayrollValidationCodes.PayEmployeeTemplate_EmployeeWillBePaidByEFT, Languages.ValidationCodes_PayEmployeeTemplate_EmployeeWillBePaidByEFT, template, id);
            }
            if (template.Lines.OfType<IEmployeePaymentTemplateFinancialLine>().Any(l => l.JobAllocationList.Any() && l.JobAllocationList.Sum(j => j.Amount ?? 0) != l.Amount))
            {
                yield return Result(Severity.Warning, PayrollValidationCodes.PayEmployeeTemplate_TransactionHasNonAllocatedJobs, Languages.Transaction_NoAllJobNumbersAssigned, template, id);
            }
            var net = PayCalculator.NetPay(template.Lines);
            if (net < 0)
            {
                yield return Result(Severity.Warning, PayrollValidationCodes.EmployeePaymentTemplate_PayrunRules_NetAmountNegative, Languages.Enum_ValidationCodes_EmployeePaymentTemplateLine_CommonRules_DecimalMinValue, template, id);
            }
            else if (net == 0)
            {
                yield return Result(Severity.Warning, PayrollValidationCodes.EmployeePaymentTemplateInvalidPayAmount, string.Format(Languages.SelectEditEmployeesPay_ZeroNetAmount, string.Empty, string.Empty), template, id);
            }
        }

        private static IValidationResult Result(Severity severity, PayrollValidationCodes code, string message, IEmployeePaymentTemplate template, params object[] parameters)
        {
            return new ValidationResult(severity, nameof(IEmployeePaymentTemplate.EmployeeId), message, (int)code, template) { Parameters = parameters };
        }

        /// <summary>A part of a pay goes to a bank account given by its BSB of six digits and account number; a percentage is of 0 to 100, an amount not below nothing.</summary>
        public IEnumerable<IValidationResult> ValidateAggregate(IEmployeePaymentTemplateAllocation allocation, IPayRunValidationReferenceData referenceData)
        {
            var bsb = (allocation.BankingDetails.BankNumber ?? string.Empty).Replace("-", string.Empty);
            if (bsb.Length != 6 || !bsb.All(char.IsDigit))
            {
                yield return new ValidationResult(Severity.Error, nameof(IBankingDetails.BankNumber), Languages.BankingDetails_BsbInvalid, 0, allocation);
            }
            if (string.IsNullOrWhiteSpace(allocation.BankingDetails.AccountNumber))
            {
                yield return new ValidationResult(Severity.Error, nameof(IBankingDetails.AccountNumber), Languages.BankingDetails_AccountNumberRequired, 0, allocation);
            }
            if (allocation.AllocationAmount < 0 || (allocation.AllocationType == AllocationType.Percentage && allocation.AllocationAmount > 100))
            {
                yield return new ValidationResult(Severity.Error, nameof(allocation.AllocationAmount), Languages.BankingDetails_AllocationAmountInvalid, 0, allocation);
            }
        }

        /// <summary>Leave ends on or after the day it starts.</summary>
        public IEnumerable<IValidationResult> Validate(IEmployeePaymentTemplateHourlyWagesLine leave, IPayRunValidationReferenceData referenceData)
        {
            if (leave.StartDate > leave.EndDate)
            {
                yield return new ValidationResult(Severity.Error, nameof(leave.EndDate), Languages.LeaveTrackingInfo_EndDateBeforeStartDate, 0, leave);
            }
        }

        /// <summary>Leave in advance pays at least one pay period of leave, on top of zero or more standard pay periods.</summary>
        public IEnumerable<IValidationResult> Validate(IPayRunLeaveInAdvance leaveInAdvance, IPayRunValidationReferenceData referenceData)
        {
            if (leaveInAdvance.LeaveInAdvancePeriod < 1)
            {
                yield return new ValidationResult(Severity.Error, nameof(leaveInAdvance.LeaveInAdvancePeriod), Languages.PayRunLeaveInAdvance_PeriodRequired, 0, leaveInAdvance);
            }
            if (leaveInAdvance.StandardPayPeriod < 0)
            {
                yield return new ValidationResult(Severity.Error, nameof(leaveInAdvance.StandardPayPeriod), Languages.PayRunLeaveInAdvance_StandardPeriodNegative, 0, leaveInAdvance);
            }
        }
    }
}
