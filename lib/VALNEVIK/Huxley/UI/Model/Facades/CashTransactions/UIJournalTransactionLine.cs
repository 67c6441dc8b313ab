/*
 * Wraps a posted journal transaction as one line on a matching screen. Date, amount and side are
 * read from the wrapped transaction on every access. The cleared flag is written back through the
 * transaction's IJournalLine view. The account and parent facades are built on first read and then
 * reused. Deposit, withdrawal and description are held only on this wrapper and never reach the
 * wrapped transaction.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.CashTransactions
{
    /// <summary>A posted journal line offered for matching against a statement line, with the deposit or withdrawal column the screen fills.</summary>
    public class UIJournalTransactionLine : UIObject<IJournalTransaction>
    {
        /// <summary>
        /// Both caches start null and are filled on the first read of JournalParent or Account
        /// respectively.
        /// </summary>
        private UIJournalTransaction _journalParent;
        private UIAccount _account;
        /// <summary>
        /// Screen-only values: they stay null until set and are never copied into the wrapped
        /// transaction.
        /// </summary>
        private decimal? _depositAmount;
        private decimal? _withdrawalAmount;
        private string _description;

        public UIJournalTransactionLine(IJournalTransaction businessObject) : base(businessObject)
        {
        }

        public bool Cleared
        {
            // The wrapped object must also implement IJournalLine, or this explicit cast throws
            // InvalidCastException on both get and set.
            get { return ((IJournalLine)BusinessObject).Cleared; }
            set
            {
                ((IJournalLine)BusinessObject).Cleared = value;
                OnPropertyChanged(nameof(Cleared));
            }
        }

        /// <summary>The transaction of the line; a posted line is a transaction of its own.</summary>
        public UIJournalTransaction JournalParent => _journalParent ?? (_journalParent = new UIJournalTransaction(BusinessObject));

        /// <summary>
        /// Creates an IAccountService from Context and looks the account up by AccountId once;
        /// every later read returns that same facade, even if AccountId has since changed.
        /// </summary>
        public UIAccount Account => _account ?? (_account = new UIAccount(Context.CreateService<IAccountService>().GetItemById(BusinessObject.AccountId)));

        public bool IsCredit => BusinessObject.IsCredit;

        /// <summary>
        /// Never signed: with IsCredit true, Credit 150 and Debit 0 this returns 150, so IsCredit
        /// alone tells which side the figure belongs to.
        /// </summary>
        public decimal Amount => BusinessObject.IsCredit ? BusinessObject.Credit : BusinessObject.Debit;

        public System.DateTime Date => BusinessObject.Date;

        public decimal? DepositAmount
        {
            get { return _depositAmount; }
            set
            {
                _depositAmount = value;
                OnPropertyChanged(nameof(DepositAmount));
            }
        }

        public decimal? WithdrawalAmount
        {
            get { return _withdrawalAmount; }
            set
            {
                _withdrawalAmount = value;
                OnPropertyChanged(nameof(WithdrawalAmount));
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
    }
}
