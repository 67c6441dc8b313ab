/*
 * Plain mutable holder of a payment statement's header details and its lines. The lines are split
 * into processed, processed-with-warnings and not-processed groups, each with a count and a total.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.MPS.ImportAssist;

namespace VALNEVIK.Huxley.UI.API.MPS.ImportAssist.Controllers
{
    /// <summary>What the payment report of an imported statement shows.</summary>
    public class ImportAssistPaymentParams
    {
        public string PaymentCompanyName { get; set; }
        public string CompanyAddress { get; set; }
        /// <summary>
        /// The processed date and time are kept as preformatted strings, unlike DepositDate, which
        /// is a DateTime.
        /// </summary>
        public string PaymentProcessedDate { get; set; }
        public string PaymentProcessedTime { get; set; }
        public string AdviceDate { get; set; }
        public string FileName { get; set; }
        public string PayeeNumber { get; set; }
        public string LodgementReference { get; set; }
        public string BankAccount { get; set; }
        public DateTime DepositDate { get; set; }
        public string StatementReference { get; set; }
        /// <summary>
        /// DepositAmount is a double while the group totals are decimal, so comparing or summing
        /// them needs an explicit conversion.
        /// </summary>
        public double DepositAmount { get; set; }
        /// <summary>
        /// The list properties start null, and callers must assign them before use.
        /// </summary>
        public List<IPaymentStatementLine> Lines { get; set; }
        public int PaymentProcessedCount { get; set; }
        public decimal PaymentProcessedTotalAmount { get; set; }
        public List<IPaymentStatementLine> ProcessedWarningLines { get; set; }
        public int PaymentProcessedWaringsCount { get; set; }
        public decimal PaymentProcessedWaringsTotalAmount { get; set; }
        public List<IPaymentStatementLine> NotProcessedLines { get; set; }
        public int PaymentNotProcessedCount { get; set; }
        public decimal PaymentNotProcessedTotalAmount { get; set; }
    }
}
