/*
 * Binds one bank feed to its ledger account and checks that no other feed is linked to the same
 * account. The check needs the full list of feeds, given through SetFullBankFeedAccountList before
 * validating; until then the list is empty and the check never fails.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A bank feed of the file and the ledger account it is linked to; no two feeds may share an account.</summary>
    public class UIBankFeedAccount : UIObject<IBankFeedAccount>
    {
        private List<IBankFeedAccount> _all = new List<IBankFeedAccount>();

        public UIBankFeedAccount()
        {
        }

        public UIBankFeedAccount(IBankFeedAccount account) : base(account)
        {
        }

        public int AccountId
        {
            get { return BusinessObject.AccountId; }
            // The setter casts the wrapped object to the concrete BankFeedAccount, so it works
            // only when the wrapped object is of that type.
            set { ((BankFeedAccount)BusinessObject).AccountId = value; OnPropertyChanged(nameof(AccountId)); }
        }

        public string RegistrationStatus => BusinessObject.RegistrationStatus;

        public string BankAccountType => BusinessObject.BankAccountType ?? string.Empty;

        public void SetFullBankFeedAccountList(List<IBankFeedAccount> accounts)
        {
            _all = accounts;
        }

        public override IEnumerable<IUIValidationResult> ValidationResultsLocal()
        {
            // AccountId 0 counts as unlinked and never clashes, and this feed is skipped by
            // reference and by Id; feeds with Ids 1 and 2 both on account 5 each report the error.
            if (AccountId != 0 && _all.Any(a => a != BusinessObject && a.Id != BusinessObject.Id && a.AccountId == AccountId))
            {
                yield return new UIValidationResult(this, nameof(AccountId), Severity.Error, "This account is linked to another bank feed.", 0);
            }
        }
    }
}
