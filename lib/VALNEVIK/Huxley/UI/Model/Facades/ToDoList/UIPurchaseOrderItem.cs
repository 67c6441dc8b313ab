/*
 * Wraps an open purchase order row for a to-do grid. Order number, dates and amounts read through
 * to the row, and the only local state is a Checked tick that notifies on change.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.ToDoList
{
    /// <summary>An open purchase order on the to-do list, ticked to be made a bill.</summary>
    public class UIPurchaseOrderItem : UIObject<IPurchaseOrderList>
    {
        private bool _checked;

        public UIPurchaseOrderItem()
        {
        }

        public UIPurchaseOrderItem(IPurchaseOrderList row) : base(row)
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

        public DateTime Date => BusinessObject.Date;

        /// <summary>
        /// Nullable, unlike Date, so bindings must handle an order that has no promised date.
        /// </summary>
        public DateTime? PromisedDate => BusinessObject.PromisedDate;

        public decimal TotalAmount => BusinessObject.TotalAmount;

        public decimal AmountPaid => BusinessObject.AmountPaid;

        /// <summary>
        /// Read from the row, not computed as TotalAmount minus AmountPaid, so it shows whatever
        /// the row holds.
        /// </summary>
        public decimal BalanceDue => BusinessObject.BalanceDue;
    }
}
