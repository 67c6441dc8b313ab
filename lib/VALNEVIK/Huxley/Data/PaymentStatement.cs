/*
 * A payment statement read from a file: lodgement and statement references, payee number, advice
 * and deposit dates, total amount, bank account and BSB, company details, and its lines, which
 * start as an empty list.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.MPS.ImportAssist;

namespace VALNEVIK.Huxley.Data
{
    public class PaymentStatement : IPaymentStatement
    {
        public string FileName { get; set; }
        public string LodgementReference { get; set; }
        public string StatementReference { get; set; }
        public string PayeeNumber { get; set; }
        public DateTime AdviceDate { get; set; }
        public DateTime DepositDate { get; set; }
        public decimal TransactionAmount { get; set; }
        public string BankAccount { get; set; }
        public string BSB { get; set; }
        public string CompanyName { get; set; }
        public string CompanyAddress { get; set; }
        public IList<IPaymentStatementLine> Lines { get; set; } = new List<IPaymentStatementLine>();
    }
}
