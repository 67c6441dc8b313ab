/*
 * Holds the criteria for an inventory count: how to search, plus a chosen item and location.
 * Setting either the item or the location raises PropertyChanged so bound views update, while
 * SearchBy raises nothing.
 */
using System.ComponentModel;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems;
using System;
using VALNEVIK.Huxley.UI.Model.Facades.Locations;
using VALNEVIK.Huxley.UI.Model.Facades.VALNEVIKUser;
using VALNEVIK.Huxley.UI.Model.Facades.Menu;

namespace VALNEVIK.Huxley.UI.Controllers.InventoryItems
{
    [Serializable()]
    public class CountInventoryFilter : INotifyPropertyChanged
    {
        UIItemLookup _itemObject;
        UILocationLookup _locationObject;

        public CountInventorySearchBy SearchBy { get; set; }
        public UIItemLookup ItemObject { get { return _itemObject; } set { _itemObject = value; if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("ItemObject")); } } }
        public UILocationLookup LocationObject { get { return _locationObject; } set { _locationObject = value; if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs("LocationObject")); } } }
        /// <summary>
        /// The handler list is kept out of serialization so subscribers are not written out with
        /// the filter.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
    }   
}
