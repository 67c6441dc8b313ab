/*
 * Holds a flat account row for the account setup wizard: identity, type, header flag, optional
 * parent and the opening balance for the current year.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class AccountWizardSummary : IAccountWizardSummary
    {
        public int Id { get; set; }
        public AccountType AcctType { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
        public bool IsHeader { get; set; }
        public int? ParentId { get; set; }
        public decimal CurrentYearOpeningBalance { get; set; }
    }
}
