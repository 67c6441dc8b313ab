/*
 * Contract for a ledger account: its type, number and name, its place in the account tree through
 * IsHeader and Level, tax and currency links, opening and current balances, and bank file details.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A ledger account.</summary>
    public interface IAccount : IAggregateRoot
    {
        AccountType AccountType { get; set; }
        string AccountNumber { get; set; }
        /// <summary>
        /// Read-only, unlike AccountNumber, so it cannot be assigned through this contract.
        /// </summary>
        string Identifier { get; }
        string Name { get; set; }
        SubAccountType SubType { get; set; }
        bool IsHeader { get; set; }
        int Level { get; set; }
        bool IsVisible { get; set; }
        /// <summary>
        /// Read-only, as is IsForeignCurrency, so neither can be switched through this interface.
        /// </summary>
        int? ForeignCurrencyId { get; }
        int? TaxCodeId { get; set; }
        decimal OpeningBalance { get; set; }
        decimal CurrentBalance { get; set; }
        bool IsForeignCurrency { get; }
        bool CreateBankFile { get; set; }
        string BankAccountNumber { get; set; }
        string BankAccountName { get; set; }
        string BankNumber { get; set; }
        string BankCode { get; set; }
        string CompanyTradingName { get; set; }
        string DirectEntryUserId { get; set; }
        string ABAAccountNumber { get; set; }
        /// <summary>
        /// Read-only and separate from the settable Name.
        /// </summary>
        string AccountName { get; }
        System.DateTime? LastReconcileDate { get; set; }
    }
}
