/*
 * Lets a screen edit the bank details stored on an account. Each setter writes the account's own
 * field, whose name differs from the facade property (AccountNumber is BankAccountNumber,
 * AccountName is BankAccountName). It then raises a change named after the facade property so
 * bindings on it refresh. No value is checked or trimmed, and a repeated value still raises the
 * change.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    /// <summary>The bank account behind a ledger account: its number, or its number for bank files.</summary>
    public class UIAccountBank : UIObject<IAccount>
    {
        public UIAccountBank(IAccount account) : base(account)
        {
        }

        public string AccountNumber
        {
            get { return BusinessObject.BankAccountNumber; }
            set
            {
                BusinessObject.BankAccountNumber = value;
                OnPropertyChanged(nameof(AccountNumber));
            }
        }

        /// <summary>
        /// Stored apart from AccountNumber; setting one leaves the other unchanged.
        /// </summary>
        public string ABAAccountNumber
        {
            get { return BusinessObject.ABAAccountNumber; }
            set
            {
                BusinessObject.ABAAccountNumber = value;
                OnPropertyChanged(nameof(ABAAccountNumber));
            }
        }

        public string AccountName
        {
            get { return BusinessObject.BankAccountName; }
            set
            {
                BusinessObject.BankAccountName = value;
                OnPropertyChanged(nameof(AccountName));
            }
        }

        /// <summary>The bank's branch number of the account.</summary>
        public string BankNumber
        {
            get { return BusinessObject.BankNumber; }
            set
            {
                BusinessObject.BankNumber = value;
                OnPropertyChanged(nameof(BankNumber));
            }
        }
    }
}
