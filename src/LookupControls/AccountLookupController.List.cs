/*
 * Builds the lookup's account list by stacking lazy filters on one source sequence, so nothing is
 * read until the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
    public partial class AccountLookupController
    {
        /// <summary>
        /// The accounts of the loaded lookup data (else the service's), narrowed by the filters the
        /// screens set: the kind of list, inactive accounts and the currency.
        /// </summary>
        protected override IEnumerable<IAccountLookup> GetDataObjectList()
        {
            IEnumerable<IAccountLookup> accounts;
            // Lookup data already loaded into the context is used first; the service is asked only
            // when there is none.
            if (!Context.TryGetLookupData(out accounts))
            {
                accounts = ObjectService.GetAllLookups(SetType.Account).OfType<IAccountLookup>();
            }

            switch (AccListType)
            {
                case AccountListType.BankAccount:
                case AccountListType.BankAccounts:
                    // Both bank list types give non-header bank and credit card accounts.
                    accounts = accounts.Where(a => !a.IsHeader && (a.SubType == SubAccountType.Bank || a.SubType == SubAccountType.CreditCard));
                    break;
                case AccountListType.WithOutJournalControlAccounts:
                    // Headers stay in this list; only receivable and payable accounts are dropped.
                    // Any other list type adds no filter.
                    accounts = accounts.Where(a => a.SubType != SubAccountType.AccountsReceivable && a.SubType != SubAccountType.AccountsPayable);
                    break;
            }

            if (IgnoreInactiveAccounts)
            {
                accounts = accounts.Where(a => !a.IsInactiveAccount);
            }

            if (ShowLocalOrForeignCurrencyId.HasValue)
            {
                // Accounts with no foreign currency always pass. With 3 set, accounts in currency
                // 3 pass too, and accounts in any other currency are dropped.
                accounts = accounts.Where(a => a.ForeignCurrencyId == null || a.ForeignCurrencyId == ShowLocalOrForeignCurrencyId);
            }

            return accounts;
        }
    }
}
