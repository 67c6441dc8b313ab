/*
 * Gives named access to a default account list. The indexer finds the entry for a setting type,
 * and each named property returns that entry's account.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Setup
{
    /// <summary>The linked accounts of the screen, one row for each purpose.</summary>
    public class UIDefaultAccountsFlat : UIObject<UIDefaultAccountList>
    {
        public UIDefaultAccountsFlat()
        {
        }

        public UIDefaultAccountsFlat(UIDefaultAccountList list) : base(list)
        {
        }

        /// <summary>
        /// Scans the list on every read. With duplicates the first match wins; with no match the
        /// result is the default, so the named properties below use ?. and return null.
        /// </summary>
        public UIDefaultAccount this[DefaultAccountSettingType settingType] => BusinessObject.FirstOrDefault(a => a.SettingType == settingType);

        public Accounts.UIAccount TaxDeducationsPayableAccount => this[DefaultAccountSettingType.PayrollPayAsYouGoTaxPayableAccount]?.Account;
        public Accounts.UIAccount WagesExpenseAccount => this[DefaultAccountSettingType.WagesExpense]?.Account;
        public Accounts.UIAccount EmploymentExpenseAccount => this[DefaultAccountSettingType.PayrollExpenseControlAccount]?.Account;
        public Accounts.UIAccount BankAccountElectronicPayments => this[DefaultAccountSettingType.Electronic]?.Account;
        public Accounts.UIAccount BankAccountChequePayments => this[DefaultAccountSettingType.ChequeAccount1]?.Account;
        public Accounts.UIAccount BankAccountCashPayments => this[DefaultAccountSettingType.BankAccountCashPaymentsLinkedAccount]?.Account;
    }
}
