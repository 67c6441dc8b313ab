/*
 * Lets the UI edit an inventory move. The date and memo are written to the wrapped event and raise
 * change notices. The lines are shown through a list that keeps the event's own line list in step.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events
{
    public class UIInventoryMoveEvent : UIEntity<IInventoryMoveEvent>
    {
        private UIInventoryMoveEventLineList _lines;

        public UIInventoryMoveEvent()
        {
        }

        public UIInventoryMoveEvent(IInventoryMoveEvent businessObject) : base(businessObject)
        {
        }

        public DateTime InventoryDateOccurred
        {
            get { return BusinessObject.InventoryDateOccurred; }
            set { BusinessObject.InventoryDateOccurred = value; OnPropertyChanged(nameof(InventoryDateOccurred)); }
        }

        public string Memo
        {
            get { return BusinessObject.Memo; }
            set { BusinessObject.Memo = value; OnPropertyChanged(nameof(Memo)); }
        }

        /// <summary>
        /// The line list is built on first read and then cached, so every caller shares one list
        /// that edits BusinessObject.Lines.
        /// </summary>
        public UIInventoryMoveEventLineList Lines => _lines ?? (_lines = new UIInventoryMoveEventLineList(BusinessObject.Lines));
    }
}
