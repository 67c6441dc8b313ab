/*
 * Helpers for recap grids. GetJournalList turns journal transactions into flat rows, one per
 * journal line, with each row numbered from 0 within its transaction; GetGroupText builds a row's
 * group heading from its journal type, date and description, separated by two spaces.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CashTransactions;

namespace VALNEVIK.Huxley.UI.Controllers.CashTransactions
{
    public static class RecapUtility
    {
        public static string GetGroupText(UIJournalTransactionFlat transaction, IUIProductProfile profile, bool isFromPayroll)
        {
            if (transaction == null)
            {
                return string.Empty;
            }

            var text = string.Empty;

            text += System.Enum.GetName(typeof(SourceJournalTypes), transaction.JournalType) + "  ";

            // Payroll rows replace the journal type name with CD rather than appending to it.
            if (isFromPayroll)
                text = "CD  ";

            if (transaction.DateOccurred != null)
                text += transaction.DateOccurred.Value.ToString("d") + "  ";
            if (transaction.Description != null)
                text += transaction.Description;
            return text;
        }

        public static IEnumerable<UIJournalTransactionFlat> GetJournalList(IEnumerable<IJournalTransaction> transactions, IUIContext context)
        {
            if (transactions == null)
            {
                return null;
            }

            // Each transaction is paired with each of its lines and only the transaction is kept,
            // so a transaction with three lines appears three times in a row and one with no lines
            // does not appear.
            var newList = transactions.SelectMany(x => x.JournalLines, (jrn, jrnLine) => new {jrn, jrnLine}).Select(a => a.jrn); // flatten

            var newTransactionList = new List<UIJournalTransactionFlat>();

            IJournalTransaction oldItem = null;

            var currentLine = 0;

            foreach (var newItem in newList)
            {
                // The comparison is by reference: repeats of the same transaction count up, while
                // a different one restarts at 0, so a transaction with three lines gets LineIndex
                // 0, 1 and 2.
                if (oldItem == null || oldItem != newItem)
                {
                    currentLine = 0;
                }

                var tempTransaction = new UIJournalTransactionFlat(newItem);
                tempTransaction.SetContext(context);

                tempTransaction.LineIndex = currentLine;

                newTransactionList.Add(tempTransaction);

                currentLine++;
                oldItem = newItem;
            }

            return newTransactionList;
        }
    }
}
