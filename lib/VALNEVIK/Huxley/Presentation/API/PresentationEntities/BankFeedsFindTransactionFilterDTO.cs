/*
 * Settable bank feed search filter. Only DateTo is nullable, so an unset AccountId, Amount or
 * IsCredit reads as 0 or false.
 */
using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public class BankFeedsFindTransactionFilterDTO : IBankFeedsFindTransactionFilter
    {
        public int AccountId { get; set; }
        public string SearchText { get; set; }
        public decimal Amount { get; set; }
        public DateTime? DateTo { get; set; }
        public bool IsCredit { get; set; }
    }
}
