/*
 * Binds an item's selling details, including its price matrix, to the UI. Scalar values pass
 * straight through to the wrapped object and raise a change notice. The sell tax code is held as
 * an id and resolved through the context on each read. The price matrix exists twice: as the
 * wrapped object's line list and as a wrapper list built on first use. AddNewPriceMatrixLine and
 * DeleteMatrixLine change both lists together so they stay in step.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    /// <summary>How an item is sold, with its price matrix: the price of each level from each quantity on.</summary>
    public class UISoldItem : UIObject<ISoldItem>
    {
        /// <summary>
        /// Cached wrapper list, created on the first read of PriceMatrix and reused after that.
        /// </summary>
        private UISoldItemPriceMatrixLineList _priceMatrix;

        public UISoldItem()
        {
        }

        public UISoldItem(ISoldItem soldItem) : base(soldItem)
        {
        }

        /// <summary>Whether the selling details were started in this session rather than stored.</summary>
        public bool IsNew { get; set; }

        public decimal? BaseSellingPrice
        {
            get { return BusinessObject.BaseSellingPrice; }
            set { BusinessObject.BaseSellingPrice = value; OnPropertyChanged(nameof(BaseSellingPrice)); }
        }

        public string SellingUnitOfMeasure
        {
            get { return BusinessObject.SellingUnitOfMeasure; }
            set { BusinessObject.SellingUnitOfMeasure = value; OnPropertyChanged(nameof(SellingUnitOfMeasure)); }
        }

        public double? NumberItemsPerSellingUnit
        {
            get { return BusinessObject.NumberItemsPerSellingUnit; }
            set { BusinessObject.NumberItemsPerSellingUnit = value; OnPropertyChanged(nameof(NumberItemsPerSellingUnit)); }
        }

        public bool IsInclusive
        {
            get { return BusinessObject.IsInclusive; }
            set { BusinessObject.IsInclusive = value; OnPropertyChanged(nameof(IsInclusive)); }
        }

        public CalculateSalesTaxOn CalcSalesTaxOn
        {
            get { return BusinessObject.CalcSalesTaxOn; }
            set { BusinessObject.CalcSalesTaxOn = value; OnPropertyChanged(nameof(CalcSalesTaxOn)); }
        }

        /// <summary>The price level the tax is worked out on; int.MinValue, the actual selling price, when none is set.</summary>
        public int TaxBasisPriceLevelId
        {
            // A stored null comes back as int.MinValue, so the getter never returns null. The
            // setter stores whatever int it is given, int.MinValue included.
            get { return BusinessObject.TaxBasisPriceLevelId ?? int.MinValue; }
            set { BusinessObject.TaxBasisPriceLevelId = value; OnPropertyChanged(nameof(TaxBasisPriceLevelId)); }
        }

        public UITaxCode SellTaxCode
        {
            get
            {
                ITaxCode taxCode;
                // Null unless an id is stored, a context is set and the id resolves. Each read
                // builds a new wrapper.
                return BusinessObject.SellTaxCodeId.HasValue && Context != null && Context.TryGetReferenceObject(BusinessObject.SellTaxCodeId.Value, out taxCode) ? BuildUIObject<ITaxCode, UITaxCode>(taxCode) : null;
            }
            set { BusinessObject.SellTaxCodeId = value?.Id; OnPropertyChanged(nameof(SellTaxCode)); }
        }

        public UISoldItemPriceMatrixLineList PriceMatrix => _priceMatrix ?? (_priceMatrix = new UISoldItemPriceMatrixLineList(BusinessObject.PriceMatrix));

        public void AddNewPriceMatrixLine(int priceLevelId, double quantity, decimal priceForQuantity)
        {
            // The wrapped object creates the line, which is then filled in. It is added first to
            // the wrapped list and then, wrapped, to PriceMatrix, so both lists hold the same line
            // object.
            var line = BusinessObject.GetNewPriceMatrixLine();
            line.PriceLevelId = priceLevelId;
            line.Quantity = quantity;
            line.PriceForQuantity = priceForQuantity;
            BusinessObject.PriceMatrix.Add(line);
            PriceMatrix.Add(BuildUIObject<IPriceMatrixLine, UISoldItemPriceMatrixLine>(line));
            OnPropertyChanged(nameof(PriceMatrix));
        }

        public void DeleteMatrixLine(UISoldItemPriceMatrixLineList lines)
        {
            // ToList copies first, so this still works when the argument is PriceMatrix itself,
            // which the loop removes from.
            foreach (var line in lines.ToList())
            {
                BusinessObject.PriceMatrix.Remove(line.BusinessObject);
                // The wrapper is matched by its wrapped line rather than by reference, because the
                // argument may hold different wrapper instances of the same lines.
                PriceMatrix.Remove(PriceMatrix.FirstOrDefault(l => l.BusinessObject == line.BusinessObject));
            }
            OnPropertyChanged(nameof(PriceMatrix));
        }
    }
}
