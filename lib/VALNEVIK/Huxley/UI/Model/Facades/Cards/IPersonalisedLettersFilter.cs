/*
 * Contract for the criteria that pick cards for letters or labels. These are a card type, a flag
 * and id for one chosen card, and optional postcode, contact-date, identifier and custom-list
 * value filters.
 */
using System;
using VALNEVIK.Huxley.UI.API.Enums;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>Which cards letters or labels are for.</summary>
    public interface IPersonalisedLettersFilter
    {
        CardSearchType CardType { get; set; }
        bool IsSelectedCard { get; set; }
        int? CardId { get; set; }
        string Postcode { get; set; }
        DateTime? LastContactBefore { get; set; }
        DateTime? RecontactOnOrBefore { get; set; }
        string Identifiers { get; set; }
        int? CustomList1ValueId { get; set; }
        int? CustomList2ValueId { get; set; }
        int? CustomList3ValueId { get; set; }
    }
}
