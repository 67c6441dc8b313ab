/*
 * Wraps an overdue sale row for a to-do grid. Invoice, dates and amounts read through to the row.
 * Only the Checked tick is held here, and it raises PropertyChanged when set.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.ToDoList
{
    /// <summary>An overdue sale of the to-do list, ticked to act on.</summary>
    public class UIOpenSaleItem : UIObject<IOpenSaleList>
    {
        /// <summary>
        /// Starts false and is not written back to the row.
        /// </summary>
        private bool _checked;

        public UIOpenSaleItem()
        {
        }

        public UIOpenSaleItem(IOpenSaleList row) : base(row)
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

        public string InvoiceNumber => BusinessObject.InvoiceNumber;

        public DateTime Date => BusinessObject.Date;

        public DateTime DueDate => BusinessObject.DueDate;

        /// <summary>
        /// Read as given by the row, not computed from DueDate.
        /// </summary>
        public int DaysOverdue => BusinessObject.DaysOverdue;

        public decimal BalanceDue => BusinessObject.BalanceDue;
    }
}
