/*
 * One line of a bank statement with its date, description and reference, and a deposit and a
 * withdrawal that may each be absent.
 */
using System;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class BankStatementLine : IBankStatementLine
    {
        public DateTime Date { get; set; }
        public decimal? Deposit { get; set; }
        public decimal? Withdrawal { get; set; }
        public string Description { get; set; }
        public string Reference { get; set; }
    }
}
