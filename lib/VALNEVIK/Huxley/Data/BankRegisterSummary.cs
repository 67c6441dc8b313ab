/*
 * One row of a bank register: the business event and source journal, date, id number, card name
 * and memo, with deposit and withdrawal amounts, the balance, and whether the row is reconciled.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BankRegisterSummary : IBankRegisterSummary
    {
        public Guid Uid { get; set; }
        public int BusinessEventId { get; set; }
        public SourceJournalType SourceJournal { get; set; }
        public DateTime Date { get; set; }
        public string IdNumber { get; set; }
        public string CardName { get; set; }
        public string Memo { get; set; }
        public decimal Deposit { get; set; }
        public decimal Withdrawal { get; set; }
        public decimal Balance { get; set; }
        public bool IsReconciled { get; set; }
    }
}
