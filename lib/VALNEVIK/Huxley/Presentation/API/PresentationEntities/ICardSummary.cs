/*
 * Read-only card row with three keys: the integer Id, the Guid Uid and the string CardID, whose
 * name differs from Id only in letter case. Contact dates are nullable, and Tags yields names
 * rather than tag IDs.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A card row of the card lists.</summary>
    public interface ICardSummary
    {
        int Id { get; }
        Guid Uid { get; }
        CardType Type { get; }
        string CardName { get; }
        string CardID { get; }
        string PostalCode { get; }
        DateTime? LastContactedDate { get; }
        DateTime? NextContactDate { get; }
        /// <summary>The names of the card's identifier tags.</summary>
        IEnumerable<string> Tags { get; }
        /// <summary>
        /// The three custom lists are nullable ints, matching the nullable customListNValueId
        /// filters of the payroll service.
        /// </summary>
        int? CustomList1 { get; }
        int? CustomList2 { get; }
        int? CustomList3 { get; }
        bool IsInactive { get; }
        bool IsCreditOnHold { get; }
    }
}
