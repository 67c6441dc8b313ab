using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Model.Facades.Locations;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>
    /// A line of a quote, order or bill being entered. An item line's amount is its units times
    /// its unit price less its discount; its tax comes from its tax code's rate, out of the
    /// amount when the purchase is tax inclusive and on top of it otherwise. Changing whether the
    /// line is tax inclusive keeps the amount before tax and recalculates the rest.
    /// </summary>
    public abstract class UIEnterPurchasesLine : UIEnterLine<IPurchaseLineBase>, IUIEnterPurchasesLineBase
    {
        private bool _isTaxExclusive = true;

        protected UIEnterPurchasesLine(IPurchaseLineBase line) : base(line)
        {
        }

        /// <summary>The purchase the line is on; its tax inclusive setting is the line's.</summary>
        public IUIEnterPurchases Parent { get; private set; }

        public void InjectParentUIEvent(IUIEnterPurchases parent)
        {
            Parent = parent;
            _isTaxExclusive = !parent.IsTaxInclusive;
            CalculateTax();
        }

        public EnterPurchasesLineTypes LineType => BusinessObject.LineType;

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
            if (accountId.HasValue)
            {
                BusinessObject.AccountId = accountId;
                OnPropertyChanged(nameof(Account));
            }
        }

        public UITaxCodeLookup TaxCode
        {
            get
            {
                ITaxCodeLookup taxCode;
                return BusinessObject.TaxCodeId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.TaxCodeId.Value, out taxCode) ? BuildUIObject<ITaxCodeLookup, UITaxCodeLookup>(taxCode) : null;
            }
            set { SetTaxCode(value?.BusinessObject.Id); }
        }

        /// <summary>The line's tax code as the full record.</summary>
        public UITaxCode TaxCodeRecord
        {
            get { return Lookup<ITaxCode, UITaxCode>(BusinessObject.TaxCodeId); }
            set { SetTaxCode(value?.Id); }
        }

        private void SetTaxCode(int? taxCodeId)
        {
            BusinessObject.TaxCodeId = taxCodeId;
            CalculateTax();
            OnPropertyChanged(nameof(TaxCode));
        }

        public UIJobLookup Job
        {
            get
            {
                IJobLookup job;
                return BusinessObject.JobId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.JobId.Value, out job) ? BuildUIObject<IJobLookup, UIJobLookup>(job) : null;
            }
            set { BusinessObject.JobId = value?.BusinessObject.Id; OnPropertyChanged(nameof(Job)); }
        }

        public decimal Amount
        {
            get { return BusinessObject.Amount; }
            set
            {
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

        public override decimal NetAmount => _isTaxExclusive ? Amount : Amount - TaxAmount;

        public bool IsTaxExclusive
        {
            get { return _isTaxExclusive; }
            set
            {
                if (value == _isTaxExclusive)
                {
                    return;
                }
                var net = NetAmount;
                _isTaxExclusive = value;
                BusinessObject.Amount = value ? net : net + Tax(net, false);
                if (AmountUnits != 0 && BusinessObject.Discount != 100)
                {
                    BusinessObject.UnitPrice = Math.Round(BusinessObject.Amount / AmountUnits / (1 - BusinessObject.Discount / 100), 4);
                }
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

        /// <summary>Units of an order line received so far.</summary>
        public decimal UnitReceived
        {
            get { return BusinessObject.Received; }
            set { BusinessObject.Received = value; OnPropertyChanged(nameof(UnitReceived)); }
        }

        public int LineNumber => BusinessObject.LineNumber;

        /// <summary>Units of a converted order's line not received yet, left on order.</summary>
        public decimal UnitBackOrder { get; set; }

        /// <summary>Units of a converted order's line received before the bill.</summary>
        public decimal UnitReceivedFromPurchases { get; set; }

        /// <summary>A line billing what was received of an order line: the units received, the rest left on order.</summary>
        public void SetupItemsCountAndReceivedFromPurchases(decimal orderedUnits, decimal receivedUnits)
        {
            UnitReceivedFromPurchases = receivedUnits;
            UnitBackOrder = orderedUnits - receivedUnits;
            UnitCount = receivedUnits;
        }

        /// <summary>Clears the line's location when that location is deleted.</summary>
        public void ResetItemLineLocation(int deletedLocationId)
        {
            if (BusinessObject.LocationId == deletedLocationId)
            {
                Location = null;
            }
        }

        /// <summary>The line was filled from a document in the in tray.</summary>
        public bool IsInTrayDataFillLine { get; set; }

        /// <summary>The document's data came from the supplier's e-invoice rather than text recognition.</summary>
        public bool IsPrefillFromAPI { get; set; }

        public bool HasPreFillAmount { get; set; }

        public bool HasPreFillDescription { get; set; }

        public bool HasPreFillTaxCode { get; set; }

        /// <summary>Takes the amount read from an in-tray document.</summary>
        public void SetPrefillAmount(decimal amount)
        {
            Amount = amount;
            HasPreFillAmount = true;
        }

        public int? ItemId
        {
            get { return BusinessObject.ItemId; }
            set { Item = value.HasValue ? Lookup<IItem, UIItem>(value) : null; }
        }

        /// <summary>Choosing an item takes its name, the account it is bought to and its buying tax code.</summary>
        public UIItem Item
        {
            get { return Lookup<IItem, UIItem>(BusinessObject.ItemId); }
            set
            {
                BusinessObject.ItemId = value?.Id;
                if (value != null)
                {
                    var item = value.BusinessObject;
                    BusinessObject.Description = item.UseItemDescriptionOnSalesPurchases && !string.IsNullOrEmpty(item.Description) ? item.Description : item.ItemName;
                    BusinessObject.AccountId = item.InventoriedAcctId ?? item.BuyAcctId ?? BusinessObject.AccountId;
                    BusinessObject.TaxCodeId = item.PurchasedItem?.BuyTaxCodeId ?? BusinessObject.TaxCodeId;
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

        /// <summary>The units the line's amount is of: the units ordered or billed.</summary>
        protected virtual decimal AmountUnits => BusinessObject.Quantity;

        protected void CalculateAmount()
        {
            if (AmountUnits != 0 || BusinessObject.UnitPrice != 0)
            {
                BusinessObject.Amount = Math.Round(AmountUnits * BusinessObject.UnitPrice * (1 - BusinessObject.Discount / 100), 2);
                CalculateTax();
                OnPropertyChanged(nameof(Amount));
            }
        }

        protected override UITaxCode LineTaxCode => TaxCodeRecord;

        protected override decimal TaxAtRate => Tax(BusinessObject.Amount, !_isTaxExclusive);

        protected override void KeepTax(decimal tax) => BusinessObject.TaxAmount = tax;

        private TUI Lookup<T, TUI>(int? id) where T : class, VALNEVIK.Huxley.API.Core.IBusinessObject where TUI : UIObject<T>
        {
            T record;
            return id.HasValue && Context != null && Context.TryGetReferenceObject(id.Value, out record) ? BuildUIObject<T, TUI>(record) : null;
        }
    }
}
