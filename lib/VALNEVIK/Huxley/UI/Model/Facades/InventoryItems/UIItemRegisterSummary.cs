/*
 * Read-only wrapper over one row of an item register listing, reading the wrapped row on every
 * access. Quantity, Amount, OnHand and CurrentValue are nullable and passed through unchanged, so
 * a row may leave any of them empty.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    public class UIItemRegisterSummary : UIObject<IItemRegisterSummary>
    {
        public UIItemRegisterSummary()
        {
        }

        public UIItemRegisterSummary(IItemRegisterSummary row) : base(row)
        {
        }

        public DateTime Date => BusinessObject.Date;

        public string ItemNumber => BusinessObject.ItemNumber;

        public string ItemName => BusinessObject.ItemName;

        public string Reference => BusinessObject.Reference;

        public string Memo => BusinessObject.Memo;

        public double? Quantity => BusinessObject.Quantity;

        public decimal? Amount => BusinessObject.Amount;

        public double? OnHand => BusinessObject.OnHand;

        public decimal? CurrentValue => BusinessObject.CurrentValue;
    }
}
