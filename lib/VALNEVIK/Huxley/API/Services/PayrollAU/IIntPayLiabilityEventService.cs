/*
 * Builds pay liability payment events: ids come from two generators, and each new line is built
 * from a set of employee payments for one payroll category.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>Payments of payroll liabilities, and the lines that pay what recorded pays accrued.</summary>
    public interface IIntPayLiabilityEventService : IEventService<IPayLiabilityEvent>
    {
        /// <summary>
        /// Takes an account id, so the next id is asked for per account; reversal ids come from a
        /// separate call that takes no account.
        /// </summary>
        string GetNextEventId(int accountId);
        string GetNextReversalEventId();
        /// <summary>
        /// Deduction, expense and tax lines take an ICollection of payments, while the three
        /// superannuation lines below accept any IEnumerable and also need a card id.
        /// </summary>
        IPayLiabilityEventLineBase GetNewDeductionLine(ICollection<IEmployeePaymentEvent> employeePayments, int payrollCategoryId);
        IPayLiabilityEventLineBase GetNewExpenseLine(ICollection<IEmployeePaymentEvent> employeePayments, int payrollCategoryId);
        IPayLiabilityEventLineBase GetNewTaxLine(ICollection<IEmployeePaymentEvent> employeePayments, int payrollCategoryId);
        IPayLiabilityEventLineBase GetNewSuperannuationDeductionAfterTaxLine(IEnumerable<IEmployeePaymentEvent> employeePayments, int payrollCategoryId, int cardId);
        IPayLiabilityEventLineBase GetNewSuperannuationDeductionBeforeTaxLine(IEnumerable<IEmployeePaymentEvent> employeePayments, int payrollCategoryId, int cardId);
        IPayLiabilityEventLineBase GetNewSuperannuationExpenseLine(IEnumerable<IEmployeePaymentEvent> employeePayments, int payrollCategoryId, int cardId);
    }
}
