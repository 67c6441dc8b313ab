/*
 * Lets the UI edit one inventory move line: the item, the location and the unit count. Each setter
 * writes to the wrapped line and raises a change notice under its own name.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events
{
    public class UIInventoryMoveEventLine : UIObject<IInventoryMoveEventLine>
    {
        public UIInventoryMoveEventLine()
        {
        }

        public UIInventoryMoveEventLine(IInventoryMoveEventLine line) : base(line)
        {
        }

        public int ItemId
        {
            get { return BusinessObject.ItemId; }
            set { BusinessObject.ItemId = value; OnPropertyChanged(nameof(ItemId)); }
        }

        public int LocationId
        {
            get { return BusinessObject.LocationId; }
            set { BusinessObject.LocationId = value; OnPropertyChanged(nameof(LocationId)); }
        }

        /// <summary>
        /// The count is a decimal, so fractional units pass through as entered.
        /// </summary>
        public decimal UnitCount
        {
            get { return BusinessObject.UnitCount; }
            set { BusinessObject.UnitCount = value; OnPropertyChanged(nameof(UnitCount)); }
        }
    }
}
