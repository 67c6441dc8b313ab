/*
 * Binds one month of an item's purchase and sales totals. Year and Month are read-only and come
 * from the wrapped record. The five totals write straight through and raise a change notice.
 * InventoryItem is a plain property kept on the wrapper only and is never written to the wrapped
 * record.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;

namespace VALNEVIK.Huxley.UI.Model.Facades.ItemRegisters
{
    public class UIItemRegister : UIEntity<IItemRegister>
    {
        public UIItemRegister()
        {
        }

        public UIItemRegister(IItemRegister register) : base(register)
        {
        }

        /// <summary>
        /// Set by the caller. Nothing here fills it in or checks that it matches the record.
        /// </summary>
        public UIItem InventoryItem { get; set; }

        /// <summary>A month shown in an item's history with nothing stored for it yet.</summary>
        public bool IsDummy { get; set; }

        /// <summary>
        /// Year and Month have no setters, so the period a record covers cannot be changed through
        /// this wrapper.
        /// </summary>
        public int Year => BusinessObject.Year;

        public int Month => BusinessObject.Month;

        public decimal PurchaseUnits
        {
            get { return BusinessObject.PurchaseUnits; }
            set { BusinessObject.PurchaseUnits = value; OnPropertyChanged(nameof(PurchaseUnits)); }
        }

        public decimal PurchaseAmount
        {
            get { return BusinessObject.PurchaseAmount; }
            set { BusinessObject.PurchaseAmount = value; OnPropertyChanged(nameof(PurchaseAmount)); }
        }

        public decimal SoldUnits
        {
            get { return BusinessObject.SoldUnits; }
            set { BusinessObject.SoldUnits = value; OnPropertyChanged(nameof(SoldUnits)); }
        }

        public decimal SoldAmount
        {
            get { return BusinessObject.SoldAmount; }
            set { BusinessObject.SoldAmount = value; OnPropertyChanged(nameof(SoldAmount)); }
        }

        public decimal CostOfSales
        {
            get { return BusinessObject.CostOfSales; }
            set { BusinessObject.CostOfSales = value; OnPropertyChanged(nameof(CostOfSales)); }
        }
    }
}
