/*
 * Describes a time-billing activity with its unit, rate, income account and sold tax code, and
 * shows it through two lookup interfaces. Both lookups read active from the visibility flag and
 * chargeable from the chargeable flag, and the item lookup always reports the activity sale type.
 */
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Enum.Common;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class Activity : IActivity, IActivityLookup, IItemActivityLookup
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Identifier { get; set; }
        public string Name { get; set; }
        public ActivityUnit UnitType { get; set; }
        public decimal Rate { get; set; }
        /// <summary>
        /// A new activity starts chargeable and visible.
        /// </summary>
        public bool IsChargeable { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public ActivityUnit ActivityUnitType => UnitType;
        bool IActivityLookup.IsActive => IsVisible;
        bool IActivityLookup.Chargeable => IsChargeable;
        /// <summary>
        /// This member returns the unit type itself, not a true or false flag.
        /// </summary>
        ActivityUnit IActivityLookup.IsHourly => UnitType;
        bool IItemActivityLookup.IsActive => IsVisible;
        bool IItemActivityLookup.Chargeable => IsChargeable;
        TimeBillingSaleType IItemActivityLookup.TimeBillingType => TimeBillingSaleType.Activity;
        public int? IncomeAccountId { get; set; }
        public int? SoldTaxCodeId { get; set; }
        public string UnitDescription { get; set; }
        public string Description { get; set; }
        public bool UseDescription { get; set; }
    }
}
