/*
 * Binds an item's buying details to the UI. Plain values write straight into the wrapped object
 * and raise a change notice named after the property. Tax code and supplier are stored only as
 * ids: the getters resolve the id through the context on every read and build a fresh wrapper, and
 * the setters keep just the chosen wrapper's Id.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    /// <summary>How an item is bought.</summary>
    public class UIPurchasedItem : UIObject<IPurchasedItem>
    {
        public UIPurchasedItem()
        {
        }

        public UIPurchasedItem(IPurchasedItem purchasedItem) : base(purchasedItem)
        {
        }

        /// <summary>Whether the buying details were started in this session rather than stored.</summary>
        public bool IsNew { get; set; }

        public string BuyingUnitOfMeasure
        {
            get { return BusinessObject.BuyingUnitOfMeasure; }
            set { BusinessObject.BuyingUnitOfMeasure = value; OnPropertyChanged(nameof(BuyingUnitOfMeasure)); }
        }

        public double? NumberItemsPerBuyingUnit
        {
            get { return BusinessObject.NumberItemsPerBuyingUnit; }
            set { BusinessObject.NumberItemsPerBuyingUnit = value; OnPropertyChanged(nameof(NumberItemsPerBuyingUnit)); }
        }

        public double? RestockingAlertLevel
        {
            get { return BusinessObject.RestockingAlertLevel; }
            set { BusinessObject.RestockingAlertLevel = value; OnPropertyChanged(nameof(RestockingAlertLevel)); }
        }

        public double? DefaultReorderQuantity
        {
            get { return BusinessObject.DefaultReorderQuantity; }
            set { BusinessObject.DefaultReorderQuantity = value; OnPropertyChanged(nameof(DefaultReorderQuantity)); }
        }

        public UITaxCode BuyTaxCode
        {
            get
            {
                ITaxCode taxCode;
                // Null unless an id is stored, a context is set and the context finds the id. A
                // new wrapper is built on each read, so two reads do not return the same instance.
                return BusinessObject.BuyTaxCodeId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.BuyTaxCodeId.Value, out taxCode) ? BuildUIObject<ITaxCode, UITaxCode>(taxCode) : null;
            }
            // Assigning null clears the stored id.
            set { BusinessObject.BuyTaxCodeId = value?.Id; OnPropertyChanged(nameof(BuyTaxCode)); }
        }

        /// <summary>The card of the supplier the item is usually bought from.</summary>
        public UICard Supplier
        {
            get
            {
                ICard card;
                // Resolved the same way as BuyTaxCode, so null also covers a supplier id the
                // context cannot find.
                return BusinessObject.SupplierId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.SupplierId.Value, out card) ? BuildUIObject<ICard, UICard>(card) : null;
            }
            set { BusinessObject.SupplierId = value?.Id; OnPropertyChanged(nameof(Supplier)); }
        }
    }
}
