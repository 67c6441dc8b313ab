/*
 * Shows one row of the accounts list, reading every value from the wrapped summary with no
 * setters. Some names map to different source fields: AccountName is Name, IsActive is IsVisible
 * and Balance is CurrentBalance.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIAccountSummary : UIObject<IAccountsSummary>
    {
        public UIAccountSummary()
        {
        }

        public UIAccountSummary(IAccountsSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;
        public string Identifier => BusinessObject.Identifier;
        public string AccountName => BusinessObject.Name;
        /// <summary>The account number as it is shown before the account name.</summary>
        public string AccountNumberAndName => BusinessObject.Identifier;
        /// <summary>
        /// Type, level, header and foreign-currency flags pass through as the summary holds them.
        /// </summary>
        public AccountType AcctType => BusinessObject.AcctType;
        public int Level => BusinessObject.Level;
        public bool IsHeaderAccount => BusinessObject.IsHeaderAccount;
        public bool IsForeignCurrency => BusinessObject.IsForeignCurrency;
        public bool IsActive => BusinessObject.IsVisible;
        public decimal Balance => BusinessObject.CurrentBalance;
    }
}
