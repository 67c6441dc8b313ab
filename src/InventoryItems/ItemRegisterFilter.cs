/*
 * Holds the item register's search filter: a date range, whether to search all items or a single
 * item, and the chosen item. Each setter raises PropertyChanged only when it stores a different
 * value. A new filter covers the first day of the current month up to today, by the client's date.
 * The selected item is kept both as a UIItem and as a plain id; setting ItemObject updates the id,
 * and ItemId turns the choice into the value a query uses. The class is serializable, but its
 * event is not, so subscribers are not carried along.
 */
using System;
using System.ComponentModel;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Controllers.Utils.Items;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    [Serializable]
    public class ItemRegisterFilter : INotifyPropertyChanged
    {
        #region Fields

        private ItemRegisterSearchBy _searchBy;

        private int _item;
        private DateTime _fromDate;
        private DateTime _toDate;
        private UIItem _itemObject;
        #endregion Fields
        #region Constructor
        public ItemRegisterFilter()
	    {
            _fromDate = DateUtility.GetFirstDayOfThisMonth(DateUtility.TodayForClient());
            _toDate = DateUtility.TodayForClient();
	    }
        #endregion

        #region properties

        public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                if (_fromDate != value)
                {
                    _fromDate = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("FromDate"));
                }
            }
        }

        public DateTime ToDate
        {
            get { return _toDate; }
            set
            {
                if (_toDate != value)
                {
                    _toDate = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("ToDate"));
                }
            }
        }
        public ItemRegisterSearchBy SearchBy
        {
            get { return _searchBy; }
            set
            {
                if (_searchBy != value)
                {
                    _searchBy = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("SearchBy"));
                }
            }
        }

        public UIItem ItemObject
        {
            get { return _itemObject; }
            set
            {
                if (_itemObject != value)
                {
                    _itemObject = value;
                    // The id is synchronized here without raising a change for Item, and a null
                    // item clears it to 0.
                    _item = value != null ? value.Id : 0;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("ItemObject"));
                }
            }
        }

        public int? ItemId
        {
            get
            {
                // Null means no item restriction; a single-item search with no item chosen yields
                // 0.
                if (SearchBy == ItemRegisterSearchBy.AllItems)
                    return null;

                return ItemObject == null ? 0 : ItemObject.Id;
            }
        }

        public int Item
        {
            get { return _item; }
            set
            {
                // Setting the id alone does not look up or replace ItemObject.
                if (_item != value)
                {
                    _item = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Item"));
                }
            }
        }
        #endregion properties

        #region events
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion events
    }
}
