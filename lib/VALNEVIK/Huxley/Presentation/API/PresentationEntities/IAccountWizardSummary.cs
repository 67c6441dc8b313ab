using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An account on the setup assistant's accounts page, with the opening balance it starts this year with.</summary>
    public interface IAccountWizardSummary
    {
        int Id { get; }
        AccountType AcctType { get; }
        string Identifier { get; }
        string Name { get; }
        bool IsHeader { get; }
        int? ParentId { get; }
        decimal CurrentYearOpeningBalance { get; set; }
    }
}
