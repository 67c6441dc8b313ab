/*
 * Wraps an open sale order row for a to-do grid. Order number, dates and amounts read through to
 * the row, and only the Checked tick is held locally, with change notification.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.ToDoList
{
    /// <summary>An open sale order on the to-do list, ticked to be made an invoice.</summary>
    public class UISaleOrderItem : UIObject<ISaleOrderList>
    {
        private bool _checked;

        public UISaleOrderItem()
        {
        }

        public UISaleOrderItem(ISaleOrderList row) : base(row)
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

        public string OrderNumber => BusinessObject.OrderNumber;

        public DateTime Date => BusinessObject.Date;

        /// <summary>
        /// Nullable, so a missing promised date must be handled by bindings.
        /// </summary>
        public DateTime? PromisedDate => BusinessObject.PromisedDate;

        public decimal TotalAmount => BusinessObject.TotalAmount;

        public decimal AmountPaid => BusinessObject.AmountPaid;

        /// <summary>
        /// Taken from the row, not computed from the other two amounts.
        /// </summary>
        public decimal BalanceDue => BusinessObject.BalanceDue;
    }
}
