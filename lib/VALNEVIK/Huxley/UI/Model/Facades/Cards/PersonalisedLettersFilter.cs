/*
 * Plain property bag implementing the filter contract with auto-properties. It does no validation,
 * so a filter with IsSelectedCard set and CardId null, for example, is held exactly as given.
 */
using System;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class PersonalisedLettersFilter : IPersonalisedLettersFilter
    {
        public CardSearchType CardType { get; set; }
        public bool IsSelectedCard { get; set; }
        public int? CardId { get; set; }
        public string Postcode { get; set; }
        public DateTime? LastContactBefore { get; set; }
        public DateTime? RecontactOnOrBefore { get; set; }
        public string Identifiers { get; set; }
        public int? CustomList1ValueId { get; set; }
        public int? CustomList2ValueId { get; set; }
        public int? CustomList3ValueId { get; set; }
    }
}
