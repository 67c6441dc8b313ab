/*
 * Wraps an open purchase row for a to-do grid. All the bill, supplier and discount fields read
 * straight through to the row. Checked is the only local, writable state, and it notifies on
 * change.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.ToDoList
{
    /// <summary>A bill owed to a supplier on the to-do list, ticked to pay.</summary>
    public class UIOpenPurchaseItem : UIObject<IOpenPurchaseList>
    {
        /// <summary>
        /// Starts false and lives only on this wrapper, not on the row.
        /// </summary>
        private bool _checked;

        public UIOpenPurchaseItem()
        {
        }

        public UIOpenPurchaseItem(IOpenPurchaseList row) : base(row)
        {
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        public int Id => BusinessObject.Id;

        public int CardId => BusinessObject.CardId;

        public string CardName => BusinessObject.CardName;

        public string PurchaseNumber => BusinessObject.PurchaseNumber;

        public string SupplierInvoiceNumber => BusinessObject.SupplierInvoiceNumber;

        public DateTime Date => BusinessObject.Date;

        public DateTime DueDate => BusinessObject.DueDate;

        /// <summary>
        /// DaysOverdue and BalanceDue come precomputed from the row. Nothing here derives them from
        /// DueDate, so they stay as loaded.
        /// </summary>
        public int DaysOverdue => BusinessObject.DaysOverdue;

        public decimal BalanceDue => BusinessObject.BalanceDue;

        public DateTime DiscountDate => BusinessObject.DiscountDate;

        public decimal DiscountAmount => BusinessObject.DiscountAmount;

        /// <summary>
        /// Nullable id. The currency code is read separately, and nothing here keeps the two in
        /// step.
        /// </summary>
        public int? ForeignCurrencyId => BusinessObject.ForeignCurrencyId;

        public string ForeignCurrencyCode => BusinessObject.ForeignCurrencyCode;
    }
}
