using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Searches the posted journal lines of the company file.</summary>
    public class PresentationFindTransactionService : IPresentationFindTransactionService
    {
        private readonly CompanyFileDatabase _database;

        public PresentationFindTransactionService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IFindTransactionDebitCredit> FindTransactionsByCard(int? cardId, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            return Lines(l => l.CardId == cardId, fromDate, toDate, journalType, fromId, toId, fromAmount, toAmount, memoPayee, period13Option).ToList();
        }

        /// <summary>
        /// Lines of the match dated in the range, of the journal, with an ID number in the ID range,
        /// an amount in the amount range and the text in the memo or payee, oldest first. Year-end
        /// adjustments dated before the financial year's start are historical.
        /// </summary>
        internal IEnumerable<JournalTransaction> Lines(Func<JournalTransaction, bool> match, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            var startOfYear = _database.Single<CompanySettings>().StartOfFinancialYear;
            return _database.Table<JournalTransaction>()
                .Where(l => match(l)
                            && (fromDate == null || l.Date >= fromDate) && (toDate == null || l.Date <= toDate)
                            && (journalType == null || journalType == SourceJournalType.Undefined || l.SourceJournal == journalType)
                            && (string.IsNullOrEmpty(fromId) || string.Compare(l.IdNumber, fromId, StringComparison.OrdinalIgnoreCase) >= 0)
                            && (string.IsNullOrEmpty(toId) || string.Compare(l.IdNumber, toId, StringComparison.OrdinalIgnoreCase) <= 0)
                            && (fromAmount == null || Math.Max(l.Debit, l.Credit) >= fromAmount)
                            && (toAmount == null || Math.Max(l.Debit, l.Credit) <= toAmount)
                            && (string.IsNullOrEmpty(memoPayee) || Contains(l.Memo, memoPayee) || Contains(l.Payee, memoPayee))
                            && InPeriod13Option(l, period13Option, startOfYear))
                .OrderBy(l => l.Date).ThenBy(l => l.Id)
                .Select(_database.Copy)
                .ToList();
        }

        /// <summary>
        /// The lines of the match that charge or pay a sale (or purchase): a sale's charge is its
        /// receivable debit, a purchase's its payable credit.
        /// </summary>
        internal IEnumerable<IFindTransactionChargesPayments> ChargesPayments(bool isSale, Func<JournalTransaction, bool> match, DateTime? fromDate, DateTime? toDate, SourceJournalType? journalType, string fromId, string toId, decimal? fromAmount, decimal? toAmount, string memoPayee, Period13Options period13Option)
        {
            return Lines(l => l.AppliedToEventId != null && match(l), fromDate, toDate, journalType, fromId, toId, fromAmount, toAmount, memoPayee, period13Option)
                .Select(l => (IFindTransactionChargesPayments)new FindTransactionChargesPayments
                {
                    BusinessEventId = l.BusinessEventId,
                    Src = l.Src,
                    IdNumber = l.IdNumber,
                    Date = l.Date,
                    Memo = l.Memo,
                    Charge = isSale ? l.Debit : l.Credit,
                    Payment = isSale ? l.Credit : l.Debit,
                    IsVoid = l.IsVoid
                })
                .ToList();
        }

        private static bool Contains(string text, string part)
        {
            return text != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static bool InPeriod13Option(JournalTransaction line, Period13Options option, DateTime startOfYear)
        {
            switch (option)
            {
                case Period13Options.NoPeriod13:
                    return !line.IsPeriod13;
                case Period13Options.OnlyPeriod13:
                    return line.IsPeriod13;
                case Period13Options.IncludeCurrentYear:
                    return !line.IsPeriod13 || line.Date >= startOfYear;
                case Period13Options.IncludeHistoricalYear:
                    return !line.IsPeriod13 || line.Date < startOfYear;
                default:
                    return true;
            }
        }
    }
}
