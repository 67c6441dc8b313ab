/*
 * A time billing activity as an aggregate root: identifier, name, unit and rate, whether it is
 * chargeable and visible, and the optional income account and sales tax code it uses.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.TimeBilling
{
    public interface IActivity : IAggregateRoot
    {
        string Identifier { get; set; }
        string Name { get; set; }
        ActivityUnit UnitType { get; set; }
        /// <summary>
        /// Get-only and separate from the settable UnitType; nothing here ties the two values
        /// together.
        /// </summary>
        ActivityUnit ActivityUnitType { get; }
        decimal Rate { get; set; }
        bool IsChargeable { get; set; }
        bool IsVisible { get; set; }
        int? IncomeAccountId { get; set; }
        int? SoldTaxCodeId { get; set; }
        string UnitDescription { get; set; }
        string Description { get; set; }
        /// <summary>Whether sales of the activity take its description rather than its name.</summary>
        bool UseDescription { get; set; }
    }
}
