/*
 * Holds the purchase register's search criteria: a date range, whether to search all suppliers or
 * one, and the chosen supplier as a card and as an id. Each setter changes state and raises
 * PropertyChanged only when the value differs, which lets a subscribed controller reload its list
 * once per real change. The supplier card, the numeric supplier id and the search mode are linked:
 * choosing a card sets the id, and switching to single-supplier mode clears both. SupplierId folds
 * the mode and the card into the id the search uses.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    using System;
    using System.ComponentModel;
    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.UI.Model.Facades.Base;
    using VALNEVIK.Huxley.UI.Model.Facades.Cards;
    using VALNEVIK.Huxley.Utilities;

    [Serializable]
    public class PurchaseRegisterFilter : INotifyPropertyChanged
    {
        #region private variables

        private SupplierSearchBy _searchBy;
        private int _supplier;
        private UICard _supplierObject;
        private DateTime? _fromDate;
        private DateTime? _toDate;

        #endregion

        public PurchaseRegisterFilter()
        {
            // Start of the current month: on day 17 the date moves back by 17 - 1 = 16 days, to
            // day 1.
            _fromDate = DateUtility.TodayForClient().AddDays(-(DateUtility.TodayForClient().Day) + 1);
            // The range ends at the end of the client's current day, so today's entries are
            // included.
            _toDate = DateUtility.GetEndOfDay(DateUtility.TodayForClient());
        }

        #region properties
        public DateTime? FromDate
        {
            get { return _fromDate; }

            set
            {
                if (_fromDate == value)
                    return;

                _fromDate = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("FromDate"));
            }
        }

        public DateTime? ToDate
        {
            get { return _toDate; }

            set
            {
                if (_toDate == value)
                    return;

                _toDate = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("ToDate"));
            }
        }


        public SupplierSearchBy SearchBy
        {
            get { return _searchBy; }
            set
            {
                if (_searchBy == value)
                {
                    return;
                }

                _searchBy = value;

                // Switching to single-supplier mode clears any earlier supplier; switching back to
                // AllSuppliers keeps it. Only the SearchBy event is raised, not SupplierObject or
                // Supplier.
                if (_searchBy == SupplierSearchBy.Supplier)
                {
                    _supplierObject = null;
                    _supplier = 0;
                }

                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("SearchBy"));
            }
        }

        public UICard SupplierObject
        {
            get { return _supplierObject; }
            set
            {
                if (_supplierObject == value)
                {
                    return;
                }

                _supplierObject = value;
                // Keeps the numeric id in step with the card, using 0 when the card is cleared;
                // only the SupplierObject event is raised.
                _supplier = (value != null) ? value.Id : 0;

                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("SupplierObject"));
            }
        }

        public int Supplier
        {
            get { return _supplier; }
            set
            {
                if (_supplier != value)
                {
                    // Setting the id directly leaves SupplierObject unchanged.
                    _supplier = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Supplier"));
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Keeps subscribers out of serialization, since the backing field of a field-like event
        /// would otherwise be serialized with the filter.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Properties

        public int? SupplierId
        {
            get
            {
                // null means no supplier restriction. In single-supplier mode the id comes from
                // SupplierObject, not from Supplier, and is 0 when no card is chosen.
                return (SearchBy == SupplierSearchBy.AllSuppliers)
                           ? (int?)null
                           : (SupplierObject == null ? 0 : SupplierObject.Id);
            }
        }
        #endregion
    }
}
