/*
 * Carries one chosen or created transaction back to the caller: its ids, date, description,
 * amount, optional card, and its journal line ids and lines. Values are set once in the
 * constructor; the two lists are kept as the very instances passed in, so changes the caller makes
 * to them later show through.
 */
using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>The transaction chosen or made for a bank feed line, handed back to the matching screen.</summary>
    public class BankFeedsBusinessEventReturnDetails
    {
        public BankFeedsBusinessEventReturnDetails(int businessEventId, string eventId, DateTime dateOccurred, string description, decimal amount, int? cardId, List<int> journalLineIds, List<BankFeedsBusinessEventReturnDetailLine> lines)
        {
            BusinessEventId = businessEventId;
            EventId = eventId;
            DateOccurred = dateOccurred;
            Description = description;
            Amount = amount;
            CardId = cardId;
            JournalLineIds = journalLineIds;
            Lines = lines;
        }

        public int BusinessEventId { get; }
        public string EventId { get; }
        public DateTime DateOccurred { get; }
        public string Description { get; }
        public decimal Amount { get; }
        public int? CardId { get; }
        public List<int> JournalLineIds { get; }
        public List<BankFeedsBusinessEventReturnDetailLine> Lines { get; }
    }
}
