/*
 * Holds one ledger account as a plain data record and shows it through three read interfaces,
 * mapping their member names onto its own properties. Header accounts count as not postable and
 * hidden accounts as inactive, so list and lookup views need no extra stored fields. The name
 * alias and the parent link are left out of JSON.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class Account : VALNEVIK.Huxley.BusinessLayer.Entities.Account, IAccount, IAccountsSummary, IAccountLookup
    {
        public int Id { get; set; }
        /// <summary>
        /// An Id of zero marks an account that has not been saved yet.
        /// </summary>
        public bool IsNew => Id == 0;
        public AccountType AccountType { get; set; }
        public string AccountNumber { get; set; }
        /// <summary>
        /// Joins the numeric value of the account type and the account number with a hyphen, so a
        /// type whose value is 1 and number 1100 give 1-1100.
        /// </summary>
        public string Identifier => (int)AccountType + "-" + AccountNumber;
        public string Name { get; set; }
        public SubAccountType SubType { get; set; }
        public bool IsHeader { get; set; }
        /// <summary>
        /// A new account starts at level 2 and visible unless these are set otherwise.
        /// </summary>
        public int Level { get; set; } = 2;
        public bool IsVisible { get; set; } = true;
        public int? TaxCodeId { get; set; }
        public decimal OpeningBalance { get; set; }
        public decimal CurrentBalance { get; set; }
        public bool IsForeignCurrency { get; set; }
        public int? ForeignCurrencyId { get; set; }
        public bool CreateBankFile { get; set; }
        public string BankAccountNumber { get; set; }
        public string BankAccountName { get; set; }
        public string BankNumber { get; set; }
        public string BankCode { get; set; }
        public string CompanyTradingName { get; set; }
        public string DirectEntryUserId { get; set; }
        public string ABAAccountNumber { get; set; }
        public ProfitSplitStatus ProfitSplitStatus { get; set; }
        public System.DateTime? LastReconcileDate { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public string AccountName => Name;

        /// <summary>The header account above this one in the list; worked out by the list that shows it, not stored.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public int ParentId { get; set; }
        AccountType IAccountsSummary.AcctType => AccountType;
        bool IAccountsSummary.IsHeaderAccount => IsHeader;
        /// <summary>
        /// Lookups see an account as inactive exactly when it is hidden, and as postable only when
        /// it is not a header.
        /// </summary>
        bool IAccountLookup.IsInactiveAccount => !IsVisible;
        bool IAccountLookup.IsPostable => !IsHeader;
    }
}
