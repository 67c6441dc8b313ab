/*
 * Extends ILookupKey with the account's type and subtype, several separate flags, an identifier
 * and name, a nullable ForeignCurrencyId and a non-nullable CurrentBalance.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A light lookup row of a ledger account.</summary>
    public interface IAccountLookup : ILookupKey
    {
        AccountType AccountType { get; }
        SubAccountType SubType { get; }
        bool IsHeader { get; }
        bool IsInactiveAccount { get; }
        string Name { get; }
        bool IsPostable { get; }
        bool IsVisible { get; }
        string Identifier { get; }
        int? ForeignCurrencyId { get; }
        decimal CurrentBalance { get; }
    }
}
