/*
 * Read-only facade over one aged transaction, with every value passed straight through to the
 * entity. Unlike UIAgedAnalysis, each getter throws NullReferenceException when no entity is held.
 */
using System;
using VALNEVIK.Huxley.API.Presentation.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UIAgedTransactionItem : UIObject<IAgedTransactionItem>
    {
        public UIAgedTransactionItem()
        {
        }

        public UIAgedTransactionItem(IAgedTransactionItem item) : base(item)
        {
        }

        public int RecordId => BusinessObject.RecordId;

        public string Number => BusinessObject.Number;

        public DateTime Date => BusinessObject.Date;

        public DateTime DueDate => BusinessObject.DueDate;

        public decimal Amount => BusinessObject.Amount;

        public decimal BalanceDue => BusinessObject.BalanceDue;
    }
}
