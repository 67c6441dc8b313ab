/*
 * Holds the find transaction search in a BankFeedsFindTransactionFilterDTO. SearchText and DateTo
 * are bound properties, while the account, amount and credit side can be set only through
 * UpdateFilter. ConvertToDTO hands the current search out as a separate DTO.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>What the find transaction screen looks for: the account's lines on the bank feed line's side, up to its date.</summary>
    public class UIBankFeedsFindTransactionFilter : UIObject<BankFeedsFindTransactionFilterDTO>
    {
        public UIBankFeedsFindTransactionFilter() : base(new BankFeedsFindTransactionFilterDTO())
        {
        }

        public string SearchText
        {
            get { return BusinessObject.SearchText; }
            set { BusinessObject.SearchText = value; OnPropertyChanged(nameof(SearchText)); }
        }

        public DateTime? DateTo
        {
            get { return BusinessObject.DateTo; }
            set { BusinessObject.DateTo = value; OnPropertyChanged(nameof(DateTo)); }
        }

        /// <summary>
        /// Sets all five values straight on the wrapped object without raising any change, so views
        /// bound to SearchText and DateTo see them only when they read again; for example
        /// UpdateFilter(7, "rent", 120m, date, false) seeks account 7's debit lines up to that
        /// date.
        /// </summary>
        public void UpdateFilter(int accountId, string searchText, decimal amount, DateTime date, bool isCredit)
        {
            BusinessObject.AccountId = accountId;
            BusinessObject.SearchText = searchText;
            BusinessObject.Amount = amount;
            BusinessObject.DateTo = date;
            BusinessObject.IsCredit = isCredit;
        }

        /// <summary>
        /// Copies the five values into a new DTO, so later edits to this filter leave the returned
        /// one unchanged.
        /// </summary>
        public IBankFeedsFindTransactionFilter ConvertToDTO()
        {
            return new BankFeedsFindTransactionFilterDTO { AccountId = BusinessObject.AccountId, SearchText = BusinessObject.SearchText, Amount = BusinessObject.Amount, DateTo = BusinessObject.DateTo, IsCredit = BusinessObject.IsCredit };
        }
    }
}
