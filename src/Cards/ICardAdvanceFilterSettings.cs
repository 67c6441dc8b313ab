/*
 * Holds the criteria for an advanced card search: the search mode, identifier text, two optional
 * date cut-offs, a postcode range and optional custom list value ids. CardType has only a getter,
 * so callers read it but cannot set it.
 */
using System;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    public interface ICardAdvanceFilterSettings
    {
        CardSearchType CardSearchBy { get; set; }

        CardType CardType { get; }

        string Identifiers { get; set; }

        /// <summary>
        /// Nullable, so a search can carry no last-contact date at all.
        /// </summary>
        DateTime? LastContactBefore { get; set; }

        string PostcodeFrom { get; set; }

        string PostcodeTo { get; set; }

        DateTime? RecontactOnOrBefore { get; set; }

        /// <summary>
        /// Each of the customer, supplier, employee and personal groups has three nullable custom
        /// list value ids.
        /// </summary>
        int? CustomerCustomListValue1Id { get; set; }

        int? CustomerCustomListValue2Id { get; set; }

        int? CustomerCustomListValue3Id { get; set; }

        int? SupplierCustomListValue1Id { get; set; }

        int? SupplierCustomListValue2Id { get; set; }

        int? SupplierCustomListValue3Id { get; set; }

        int? EmployeeCustomListValue1Id { get; set; }

        int? EmployeeCustomListValue2Id { get; set; }

        int? EmployeeCustomListValue3Id { get; set; }

        int? PersonalCustomListValue1Id { get; set; }

        int? PersonalCustomListValue2Id { get; set; }

        int? PersonalCustomListValue3Id { get; set; }
    }
}
