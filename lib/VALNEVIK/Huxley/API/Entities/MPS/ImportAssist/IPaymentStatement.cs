/*
 * Holds what one payment statement file yields: its references, the payee number, advice and
 * deposit dates, the amount, bank details, the company, and its lines.
 */
using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities.MPS.ImportAssist
{
    /// <summary>A payment statement file read in: the payments a provider lodged for the company.</summary>
    public interface IPaymentStatement
    {
        string FileName { get; set; }
        string LodgementReference { get; set; }
        string StatementReference { get; set; }
        string PayeeNumber { get; set; }
        DateTime AdviceDate { get; set; }
        DateTime DepositDate { get; set; }
        decimal TransactionAmount { get; set; }
        string BankAccount { get; set; }
        string BSB { get; set; }
        string CompanyName { get; set; }
        string CompanyAddress { get; set; }
        /// <summary>
        /// Has no setter, so callers work with the list the statement gives rather than assigning a
        /// new one.
        /// </summary>
        IList<IPaymentStatementLine> Lines { get; }
    }
}
