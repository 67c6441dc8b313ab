/*
 * Read-only row of the accounts list that places the account in the tree through Level and
 * ParentId. ParentId is a plain int, while LastReconcileDate is nullable.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public interface IAccountsSummary
    {
        int Id { get; }
        string Identifier { get; }
        string Name { get; }
        AccountType AcctType { get; }
        int Level { get; }
        int ParentId { get; }
        bool IsHeaderAccount { get; }
        bool IsForeignCurrency { get; }
        bool IsVisible { get; }
        decimal CurrentBalance { get; }
        SubAccountType SubType { get; }
        System.DateTime? LastReconcileDate { get; }
    }
}
