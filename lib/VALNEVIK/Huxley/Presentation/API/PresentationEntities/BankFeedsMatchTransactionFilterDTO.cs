/*
 * Settable filter for matching bank feed transactions. The account and both dates are nullable,
 * while SelectedTransactionType defaults to its zero member when left unset.
 */
using System;
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public class BankFeedsMatchTransactionFilterDTO : IBankFeedsMatchTransactionFilter
    {
        public int? AccountId { get; set; }
        public BankFeedMatchTransactionFilterType SelectedTransactionType { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
