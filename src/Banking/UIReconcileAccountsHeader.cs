/*
 * Holds the header state for reconciling one account: the selected account, the bank statement
 * date, and the new, calculated and out-of-balance statement figures. CanReconcile and
 * CanUnreconcile are worked out from the two dates, and the date setters raise UI change
 * notifications for them so bound controls refresh. The last account id used is kept in the
 * context's session store rather than in a field.
 */
using System;
using BrightSword.SwissKnife;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Base.Top;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CommonValues;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class UIReconcileAccountsHeader : UIObject, IReconcileAccountsHeader
    {
        private IUIContext _context;
        private UIAccount _account;
        private DateTime? _lastReconciledDate;
        private DateTime? _bankStatementDate;
        private decimal? _newStatementBalance;
        private decimal? _calculatedStatementBalance;
        private decimal? _outOfBalance;

        /// <summary>
        /// Writing null clears the session key instead of storing a value, so a later read returns
        /// whatever GetInt gives for an absent key.
        /// </summary>
        public int? LastUsedAccountId
        {
            get { return _context.SessionStore.GetInt(StoreKeys.LastAccountIdUsed); }
            set
            {
                if(value.HasValue)
                    _context.SessionStore.SetInt(StoreKeys.LastAccountIdUsed, value.GetValueOrDefault());
                else
                    _context.SessionStore.ClearKey(StoreKeys.LastAccountIdUsed);
            }
        }

        public UIReconcileAccountsHeader(UIAccount account, IUIContext context)
        {
            _account = account;
            _context = context;
        }

        public string AccountText
        {
            // When searching by name is off and an account is set, the account number is shown
            // with its padding trimmed.
            get
            {
                // Like AccountName, this gives an empty string when there is no account.
                return _context.UserPreferences.SearchAccountsByName || _account == null ? AccountName : _account.PaddedAccountNumber.Trim();
            }
        }

        public string AccountName
        {
            get
            {
                return _account == null
                    ? string.Empty
                    : _account.BusinessObject.AccountName;
            }
        }

        public UIAccount Account
        {
            get { return _account; }
            set { _account = value; }
        }

        public DateTime? LastReconciledDate
        {
            get
            {
                // The stored field is used only when there is no account or business object, so
                // setting this while an account is loaded does not change what is read.
                if (_account == null || _account.BusinessObject == null)
                {
                    return _lastReconciledDate;
                }
                return _account.BusinessObject.LastReconcileDate;
            }
            set
            {
                _lastReconciledDate = value;
                // Only CanUnreconcile is notified, because it is derived from this date.
                InvokeUIPropertyChanged(ObjectDescriber.GetName(() => CanUnreconcile));
            }
        }

        public DateTime? BankStatementDate
        {
            get { return _bankStatementDate; }
            set
            {
                _bankStatementDate = value;
                InvokeUIPropertyChanged(ObjectDescriber.GetName(() => CanReconcile));
            }
        }

        /// <summary>
        /// Unlike the two date setters, this setter raises no change notification.
        /// </summary>
        public decimal? NewStatementBalance
        {
            get { return _newStatementBalance; }
            set { _newStatementBalance = value; }
        }

        public decimal? CalculatedStatementBalance
        {
            // Rounding happens on read, so the full value is kept: 10.125 reads as 10.13 and
            // -10.125 as -10.13.
            get { return _calculatedStatementBalance.HasValue ? Math.Round(_calculatedStatementBalance.Value, 2, MidpointRounding.AwayFromZero) : (decimal?)_calculatedStatementBalance; }
            set { _calculatedStatementBalance = value; }
        }

        public decimal? OutOfBalance
        {
            get { return _outOfBalance.HasValue ? Math.Round(_outOfBalance.Value, 2, MidpointRounding.AwayFromZero) : (decimal?)_outOfBalance; }
            set { _outOfBalance = value; }
        }

        /// <summary>
        /// Depends only on the statement date being set, not on any balance.
        /// </summary>
        public bool CanReconcile
        {
            get { return BankStatementDate.HasValue; }
        }

        public bool CanUnreconcile
        {
            get { return LastReconciledDate.HasValue; }
        }
    }
}
