/*
 * Wraps one sale line for data entry and keeps its stored figures in step as fields change. Units,
 * unit price and discount feed CalculateAmount, which rounds the amount and then triggers tax.
 * Amount and tax code go straight to CalculateTax, whose result comes back through TaxAtRate and
 * KeepTax. Choosing an item, an activity or the combined ItemActivity copies that record's
 * defaults onto the line before the amount is worked out. Referenced records are stored as ids and
 * resolved through Context on every read, so they come back null while no context is present.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Enum.Common;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Model.Facades.Locations;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>
    /// A line of a quote, order or invoice being entered. An item or time billing line's amount is
    /// its units times its unit price less its discount; its tax comes from its tax code's rate,
    /// out of the amount when the line is tax inclusive and on top of it otherwise. Changing
    /// whether the line is tax inclusive keeps the amount before tax and recalculates the rest.
    /// </summary>
    public abstract class UIEnterSalesLine : UIEnterLine<ISaleLineBase>, IUIEnterSalesLineBase
    {
        /// <summary>
        /// Starts true, so until a parent is injected the line treats its amount as before tax.
        /// </summary>
        private bool _isTaxExclusive = true;
        /// <summary>
        /// Cache for Activity, kept in step with ActivityId by InjectActivity, SetActivity and the
        /// ItemActivity setter.
        /// </summary>
        private UIActivity _activity;

        protected UIEnterSalesLine(ISaleLineBase line) : base(line)
        {
        }

        /// <summary>The sale the line is on; its tax inclusive setting is the line's.</summary>
        public IUIEnterSales Parent { get; private set; }

        public void InjectParentUIEvent(IUIEnterSales parent)
        {
            Parent = parent;
            // Assigns the field directly rather than through IsTaxExclusive, so the stored amount
            // is taken as already in the sale's mode and only the tax is worked out again.
            _isTaxExclusive = !parent.IsTaxInclusive;
            CalculateTax();
        }

        public EnterSalesLineTypes LineType => BusinessObject.LineType;

        public string Description
        {
            get { return BusinessObject.Description; }
            set { BusinessObject.Description = value; OnPropertyChanged(nameof(Description)); }
        }

        /// <summary>Shown as the description until one is entered.</summary>
        public string DefaultDescription
        {
            get { return Description; }
            set
            {
                // Only a null or empty description is replaced, so one already typed or taken from
                // an item survives a later default.
                if (string.IsNullOrEmpty(Description))
                {
                    Description = value;
                }
            }
        }

        public DateTime? Date
        {
            get { return BusinessObject.Date; }
            set { BusinessObject.Date = value; OnPropertyChanged(nameof(Date)); }
        }

        public UIAccount Account
        {
            get { return Lookup<IAccount, UIAccount>(BusinessObject.AccountId); }
            set { BusinessObject.AccountId = value?.Id; OnPropertyChanged(nameof(Account)); }
        }

        public void SetDefaultAccount(int? accountId)
        {
            // A null id leaves the current account as it is.
            if (accountId.HasValue)
            {
                BusinessObject.AccountId = accountId;
                OnPropertyChanged(nameof(Account));
            }
        }

        public UITaxCode TaxCode
        {
            get { return Lookup<ITaxCode, UITaxCode>(BusinessObject.TaxCodeId); }
            set
            {
                // Tax is recalculated under the new code before the change is announced.
                BusinessObject.TaxCodeId = value?.Id;
                CalculateTax();
                OnPropertyChanged(nameof(TaxCode));
            }
        }

        public UIJobLookup Job
        {
            get
            {
                IJobLookup job;
                // Null when there is no job id, no context, or the id is not found among the
                // lookups.
                return BusinessObject.JobId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.JobId.Value, out job) ? BuildUIObject<IJobLookup, UIJobLookup>(job) : null;
            }
            set { BusinessObject.JobId = value?.BusinessObject.Id; OnPropertyChanged(nameof(Job)); }
        }

        public decimal Amount
        {
            get { return BusinessObject.Amount; }
            set
            {
                // Setting the amount directly leaves units, unit price and discount untouched, so
                // a later change to any of them overwrites it through CalculateAmount.
                BusinessObject.Amount = value;
                CalculateTax();
                OnPropertyChanged(nameof(Amount));
            }
        }

        public decimal? AmountForeign
        {
            get { return BusinessObject.AmountForeign; }
            set { BusinessObject.AmountForeign = value; OnPropertyChanged(nameof(AmountForeign)); }
        }

        public override decimal TaxAmount => BusinessObject.TaxAmount;

        /// <summary>
        /// In tax-inclusive mode the tax sits inside the amount and is taken off; for example an
        /// amount of 110 with tax of 10 gives 100.
        /// </summary>
        public override decimal NetAmount => _isTaxExclusive ? Amount : Amount - TaxAmount;

        public bool IsTaxExclusive
        {
            get { return _isTaxExclusive; }
            set
            {
                // Returning early when the mode is unchanged keeps an amount from being converted
                // twice.
                if (value == _isTaxExclusive)
                {
                    return;
                }
                // The before-tax figure is read under the old mode and kept across the switch; at
                // a 10% rate, 100 exclusive becomes 110 inclusive, and 110 inclusive becomes 100
                // exclusive.
                var net = NetAmount;
                _isTaxExclusive = value;
                // Tax(net, false) is the tax charged on top of the net figure, added back when
                // moving to inclusive.
                BusinessObject.Amount = value ? net : net + Tax(net, false);
                // With no units the unit price is left alone; otherwise it is worked back from the
                // new amount, e.g. 110 over 2 units at 0% discount gives 55.0000, kept to four
                // places.
                if (BusinessObject.Quantity != 0)
                {
                    BusinessObject.UnitPrice = Math.Round(BusinessObject.Amount / BusinessObject.Quantity / (1 - BusinessObject.Discount / 100), 4);
                }
                // Tax is worked out again under the new mode; Amount is announced too because it
                // was written straight to the business object.
                CalculateTax();
                OnPropertyChanged(nameof(IsTaxExclusive));
                OnPropertyChanged(nameof(Amount));
            }
        }

        public decimal UnitCount
        {
            get { return BusinessObject.Quantity; }
            set { BusinessObject.Quantity = value; CalculateAmount(); OnPropertyChanged(nameof(UnitCount)); }
        }

        public decimal UnitAmount
        {
            get { return BusinessObject.UnitPrice; }
            set { BusinessObject.UnitPrice = value; CalculateAmount(); OnPropertyChanged(nameof(UnitAmount)); }
        }

        /// <summary>
        /// Same value as UnitAmount; setting it goes through UnitAmount, so the amount is
        /// recalculated.
        /// </summary>
        public decimal UnitRate
        {
            get { return UnitAmount; }
            set { UnitAmount = value; }
        }

        public decimal? UnitAmountForeign
        {
            get { return BusinessObject.UnitPriceForeign; }
            set { BusinessObject.UnitPriceForeign = value; OnPropertyChanged(nameof(UnitAmountForeign)); }
        }

        public decimal PercentDiscount
        {
            get { return BusinessObject.Discount; }
            set { BusinessObject.Discount = value; CalculateAmount(); OnPropertyChanged(nameof(PercentDiscount)); }
        }

        /// <summary>The line's total, entered over the units times price.</summary>
        public decimal ItemTotal
        {
            get { return Amount; }
            set { Amount = value; }
        }

        /// <summary>Units of an item not shipped now, put on a back order when the invoice is recorded.</summary>
        public decimal UnitBackOrder
        {
            get { return BusinessObject.BackOrder; }
            set { BusinessObject.BackOrder = value; OnPropertyChanged(nameof(UnitBackOrder)); }
        }

        public decimal CostOfSales
        {
            get { return BusinessObject.CostOfSales; }
            set { BusinessObject.CostOfSales = value; OnPropertyChanged(nameof(CostOfSales)); }
        }

        public int? ItemId
        {
            get { return BusinessObject.ItemId; }
            // Goes through Item so a line chosen by id takes the same defaults; an id that can't
            // be resolved clears the item just as null does.
            set { Item = value.HasValue ? Lookup<IItem, UIItem>(value) : null; }
        }

        /// <summary>Choosing an item takes its name, income account, tax code and selling price.</summary>
        public UIItem Item
        {
            get { return Lookup<IItem, UIItem>(BusinessObject.ItemId); }
            set
            {
                BusinessObject.ItemId = value?.Id;
                if (value != null)
                {
                    var item = value.BusinessObject;
                    // The item's own description is used only when the item asks for it and has
                    // one; otherwise its name is used.
                    BusinessObject.Description = item.UseItemDescriptionOnSalesPurchases && !string.IsNullOrEmpty(item.Description) ? item.Description : item.ItemName;
                    // An item with no income account or sell tax code keeps the line's current
                    // one, but a missing selling price sets the price to 0.
                    BusinessObject.AccountId = item.IncomeAccountId ?? BusinessObject.AccountId;
                    BusinessObject.TaxCodeId = item.SoldItem?.SellTaxCodeId ?? BusinessObject.TaxCodeId;
                    BusinessObject.UnitPrice = item.SoldItem?.BaseSellingPrice ?? 0;
                    // A line with no units gets one, so choosing an item shows its price as the
                    // amount.
                    if (BusinessObject.Quantity == 0)
                    {
                        BusinessObject.Quantity = 1;
                    }
                    CalculateAmount();
                }
                OnPropertyChanged(nameof(Item));
            }
        }

        public UILocationLookup Location
        {
            get
            {
                ILocationLookup location;
                return BusinessObject.LocationId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.LocationId.Value, out location) ? BuildUIObject<ILocationLookup, UILocationLookup>(location) : null;
            }
            set { BusinessObject.LocationId = value?.BusinessObject.Id; OnPropertyChanged(nameof(Location)); }
        }

        /// <summary>The activity billed; choosing one takes its name, rate, income account and tax code.</summary>
        public UIActivity Activity
        {
            // Resolved once and then cached; only the setters below refresh the cache.
            get { return _activity ?? (_activity = Lookup<IActivity, UIActivity>(BusinessObject.ActivityId)); }
            set { SetActivity(value, null, true); }
        }

        /// <summary>Puts the stored activity of the line on it, changing nothing else.</summary>
        public void InjectActivity(UIActivity activity)
        {
            _activity = activity;
            BusinessObject.ActivityId = activity?.Id;
        }

        public void SetActivity(UIActivity activity, decimal? rate, bool takeDefaults)
        {
            _activity = activity;
            BusinessObject.ActivityId = activity?.Id;
            if (activity != null)
            {
                // A given rate overrides the activity's own; with takeDefaults false the
                // description, account and tax code stay as they are, and a null activity clears
                // the id but leaves price and amount alone.
                BusinessObject.UnitPrice = rate ?? activity.BusinessObject.Rate;
                if (takeDefaults)
                {
                    BusinessObject.Description = activity.ActivityName;
                    BusinessObject.AccountId = activity.BusinessObject.IncomeAccountId ?? BusinessObject.AccountId;
                    BusinessObject.TaxCodeId = activity.BusinessObject.SoldTaxCodeId ?? BusinessObject.TaxCodeId;
                }
                CalculateAmount();
            }
            OnPropertyChanged(nameof(Activity));
        }

        /// <summary>The activity or item a time billing line charges for.</summary>
        public UIItemActivityLookup ItemActivity
        {
            get
            {
                // An activity id wins over an item id and also decides which lookup the id is read
                // from.
                var id = BusinessObject.ActivityId ?? BusinessObject.ItemId;
                if (id == null || Context == null)
                {
                    return null;
                }
                // A new lookup service is created on each read.
                var lookups = Context.CreateService<VALNEVIK.Huxley.Presentation.API.IPresentationLookupService>();
                var lookup = BusinessObject.ActivityId.HasValue ? lookups.GetTimeBillingSaleActivityLookupById(id.Value) : lookups.GetTimeBillingSaleItemLookupById(id.Value);
                return BuildUIObject<IItemActivityLookup, UIItemActivityLookup>(lookup);
            }
            set
            {
                // A null value takes the else branch, which clears both the item id and the
                // activity.
                if (value?.TimeBillingType == TimeBillingSaleType.Item)
                {
                    BusinessObject.ActivityId = null;
                    _activity = null;
                    // Set through ItemId so the item's defaults are applied.
                    ItemId = value.Id;
                }
                else
                {
                    BusinessObject.ItemId = null;
                    // The chosen row's id is read as an activity; takeDefaults is true, so its
                    // name, rate, account and tax code come with it.
                    SetActivity(value == null ? null : Lookup<IActivity, UIActivity>(value.Id), null, true);
                }
                OnPropertyChanged(nameof(ItemActivity));
            }
        }

        private void CalculateAmount()
        {
            // When both units and unit price are zero the amount is left alone, so an amount typed
            // on such a line survives; e.g. 3 units at 12.50 with a 10% discount gives 3 × 12.50 ×
            // 0.9 = 33.75.
            if (BusinessObject.Quantity != 0 || BusinessObject.UnitPrice != 0)
            {
                BusinessObject.Amount = Math.Round(BusinessObject.Quantity * BusinessObject.UnitPrice * (1 - BusinessObject.Discount / 100), 2);
                CalculateTax();
                OnPropertyChanged(nameof(Amount));
            }
        }

        protected override UITaxCode LineTaxCode => TaxCode;

        /// <summary>
        /// Tax for the stored amount, read as inclusive or not according to the current mode.
        /// </summary>
        protected override decimal TaxAtRate => Tax(BusinessObject.Amount, !_isTaxExclusive);

        /// <summary>
        /// Writes the given tax onto the business object, where TaxAmount reads it back.
        /// </summary>
        protected override void KeepTax(decimal tax) => BusinessObject.TaxAmount = tax;

        private TUI Lookup<T, TUI>(int? id) where T : class, VALNEVIK.Huxley.API.Core.IBusinessObject where TUI : UIObject<T>
        {
            T record;
            // Null when the id is null, there is no context, or no record with that id is found.
            return id.HasValue && Context != null && Context.TryGetReferenceObject(id.Value, out record) ? BuildUIObject<T, TUI>(record) : null;
        }
    }
}
