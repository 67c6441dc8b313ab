/*
 * Value type carrying one bank register split: account, card, amount, date, event id and memo. Its
 * setters are internal, so only code in this assembly fills it in.
 */
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public struct BankRegisterSplitInfo
    {
        public int? AccountID { get; internal set; }

        public int? CardID { get; internal set; }

        public decimal Amount { get; internal set; }

        public DateTime Date { get; internal set; }

        public string EventId { get; internal set; }

        public string Memo { get; internal set; }
    }
}
