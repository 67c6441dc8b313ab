/*
 * Gives each payroll check result a fixed integer, so callers match on the number; the values form
 * one unbroken run.
 */
namespace VALNEVIK.Huxley.API.Payroll
{
    /// <summary>Codes of the payroll checks' results that screens answer with their own message.</summary>
    public enum ValidationCodes
    {
        /// <summary>
        /// Starts at 7001 and each later member adds one, so CategoryIdRequired is 7018 and
        /// PayEmployeeTemplate_EmployeeWillBePaidByEFT is 7025; inserting a member mid-list shifts
        /// every code after it, and adding at the end keeps the existing codes.
        /// </summary>
        EmployeePaymentTemplateEmployeeDoesNotExist = 7001,
        EmployeePaymentTemplateEmployeeInactive,
        EmployeePaymentTemplateEmployeeTerminated,
        EmployeePaymentTemplatePayrollCategoryDoesNotExists,
        EmployeePaymentTemplateLinePayrollCategoryDoesNotExists,
        EmployeePaymentTemplateJobDoesNotExists,
        EmployeePaymentTemplateLineJobDoesNotExists,
        EmployeePaymentTemplateJobIsAHeaderJob,
        EmployeePaymentTemplateFinancialLineJobAllocation_JobIsAHeaderJob,
        EmployeePaymentTemplateJobMissing,
        EmployeePaymentTemplateLineJobMissing,
        EmployeePaymentTemplateForeignKey,
        EmployeePaymentTemplateInvalidPayAmount,
        EmployeePaymentTemplate_PayrunRules_NetAmountNegative,
        EmployeePaymentTemplateInvalidWeekDaysWorkedIncompletePayrollCategory,
        EmployeePaymentTemplateDeletedDaysAvailablePayrollCategory,
        EmployeePaymentTemplate_LineAmountAboveLimit,
        CategoryIdRequired,
        ChequeNumberExistsAlready,
        STPServicePayloadInvalidSchema,
        Payroll_PayEmployeeTemplate_VoidPayCheque,
        PayEmployeeTemplate_NetAmountLessThanTaxFreeThresholdAmount,
        PayEmployeeTemplate_TransactionHasNonAllocatedJobs,
        EmployeeTemplate_AllDollarAmountsMustBeZeroWhenPaymentTypeIsNone,
        PayEmployeeTemplate_EmployeeWillBePaidByEFT,
    }
}
