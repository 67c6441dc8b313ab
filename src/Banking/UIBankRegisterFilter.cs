/*
 * Holds the bank register's filter state: the selected account, its id, and a date range. The
 * range starts on the first day of the client's current month and ends today. Setting Account also
 * sets AccountId and raises AccountBalanceChanged, while AccountIdChanged fires only when the id
 * actually changes. The last used account id is kept in the company file store rather than in a
 * field.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    public class UIBankRegisterFilter
    {
        /// <summary>
        /// Used only by LastUsedAccountId.
        /// </summary>
        private ICompanyFileStore SessionStore;

        public UIBankRegisterFilter(ICompanyFileStore store)
        {
            // TodayForClient is invoked as a delegate; if today is the 17th, the range runs from
            // the 1st to the 17th.
            _fromDate = DateUtility.TodayForClient.Invoke().GetFirstDayOfThisMonth();
            _toDate = DateUtility.TodayForClient.Invoke();
            SessionStore = store;
        }

        private int? _accountId;
        private DateTime _fromDate;
        private DateTime _toDate;
        private UIAccount _account;

        public event EventHandler AccountBalanceChanged;

        public decimal? AccountBalance
        {
            get
            {
                // Null with no account selected; otherwise the account's current balance, read on
                // each access rather than stored.
                if (_account != null)
                {
                    return _account.CurrentBalance.Value;
                }
                return null;
            }
        }

        public string BalanceText
        {
            get
            {
                if (_account != null)
                {
                    // Formatted as currency with two decimals in the current culture.
                    return _account.CurrentBalance.Value.ToString("C2");
                }
                return string.Empty;
            }
        }

        public event EventHandler AccountIdChanged;

        public int? LastUsedAccountId
        {
            get { return SessionStore.GetInt(StoreKeys.LastUsedAccountId); }
            set
            {
                // Assigning null removes the key instead of storing a value.
                if (value.HasValue)
                {
                    SessionStore.SetInt(StoreKeys.LastUsedAccountId, value.Value);
                    return;
                }
                SessionStore.ClearKey(StoreKeys.LastUsedAccountId);
            }
        }

        public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                _fromDate = value;
            }
        }
        public DateTime ToDate
        {
            get { return _toDate; }
            set
            {
                _toDate = value;
            }
        }



        public UIAccount Account
        {
            get { return _account; }
            set
            {
                _account = value;
                // Clearing the account also sets AccountId to null.
                AccountId = value != null ? (int?)value.Id : null;
                // Raised on every assignment, even when the same account is set again.
                if (AccountBalanceChanged != null)
                {
                    AccountBalanceChanged(this, EventArgs.Empty);
                }
            }
        }

        public int? AccountId
        {
            get { return _accountId; }
            set
            {
                // Compared before assigning, so repeating the current id raises nothing, while
                // handlers that do run see the new value.
                var raiseEvent = _accountId != value;

                _accountId = value;

                if (raiseEvent && AccountIdChanged != null)
                {
                    AccountIdChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
