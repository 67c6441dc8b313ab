/*
 * Holds the match screen's filter in a BankFeedsMatchTransactionFilterDTO. The chosen account is
 * kept as a lookup object in a field, and only its Id is written into the DTO; the line type and
 * dates pass straight through. ConvertToDTO gives out a separate copy.
 */
using System;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>What the match screen lists: the bank feed account, current, approved or hidden lines, and the date range.</summary>
    public class UIBankFeedsMatchTransactionFilter : UIObject<BankFeedsMatchTransactionFilterDTO>
    {
        private UIAccountLookup _selectedBankFeedAccount;

        public UIBankFeedsMatchTransactionFilter() : base(new BankFeedsMatchTransactionFilterDTO())
        {
        }

        /// <summary>
        /// Choosing an account writes its Id, or null when cleared, and raises a change; the getter
        /// returns the stored lookup, not one built from AccountId.
        /// </summary>
        public UIAccountLookup SelectedBankFeedAccount
        {
            get { return _selectedBankFeedAccount; }
            set
            {
                _selectedBankFeedAccount = value;
                BusinessObject.AccountId = value?.Id;
                OnPropertyChanged(nameof(SelectedBankFeedAccount));
            }
        }

        /// <summary>Shows the account the screen opened on without raising a change (which would load the list again).</summary>
        public void InitialiseSelectedBankFeedAccount(UIAccountLookup account)
        {
            _selectedBankFeedAccount = account;
            BusinessObject.AccountId = account?.Id;
        }

        public BankFeedMatchTransactionFilterType SelectedTransactionType
        {
            get { return BusinessObject.SelectedTransactionType; }
            set { BusinessObject.SelectedTransactionType = value; OnPropertyChanged(nameof(SelectedTransactionType)); }
        }

        public DateTime? StartDate
        {
            get { return BusinessObject.StartDate; }
            set { BusinessObject.StartDate = value; OnPropertyChanged(nameof(StartDate)); }
        }

        public DateTime? EndDate
        {
            get { return BusinessObject.EndDate; }
            set { BusinessObject.EndDate = value; OnPropertyChanged(nameof(EndDate)); }
        }

        /// <summary>
        /// Copies the four values into a new DTO; later changes to this filter do not reach it, so
        /// it reflects the filter only as it was when built.
        /// </summary>
        public IBankFeedsMatchTransactionFilter ConvertToDTO()
        {
            return new BankFeedsMatchTransactionFilterDTO { AccountId = BusinessObject.AccountId, SelectedTransactionType = BusinessObject.SelectedTransactionType, StartDate = BusinessObject.StartDate, EndDate = BusinessObject.EndDate };
        }
    }
}
