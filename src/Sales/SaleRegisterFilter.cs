/*
 * Holds the sale register's filter: a date range, a customer search mode and the selected
 * customer. PropertyChanged is raised only when a value actually changes. The range starts at the
 * first day of the current month and runs to today, by the client's date. CardId turns the mode
 * and customer into the card to filter on.
 */
using System;
using System.ComponentModel;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Utilities;
using System.Xml.Serialization;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
  [Serializable()]
  public class SaleRegisterFilter : INotifyPropertyChanged
  {
    private CustomerSearchBy _searchBy;
    private int _customer;
    private DateTime? _fromDate;
    private DateTime? _toDate;
    private UICard _customerObject;

    public SaleRegisterFilter()
    {
      _fromDate = (DateTime?)DateUtility.GetFirstDayOfThisMonth(DateUtility.TodayForClient());
      _toDate =   (DateTime?)DateUtility.TodayForClient();
    }

    public DateTime? FromDate
    {
      get { return _fromDate; }
      set
      {
        if (_fromDate != value)
        {
          _fromDate = value;
          InvokePropertyChanged("FromDate");
        }
      }
    }

    public DateTime? ToDate
    {
      get { return _toDate; }
      set
      {
        if (_toDate != value)
        {
          _toDate = value;
          InvokePropertyChanged("ToDate");
        }
      }
    }

    public CustomerSearchBy SearchBy
    {
      get { return _searchBy; }
      set
      {
        if (_searchBy != value)
        {
          _searchBy = value;
          InvokePropertyChanged("SearchBy");
        }
      }
    }

    public UICard CustomerObject
    {
      get { return _customerObject; }
      set
      {
        // Clearing always raises the change, even if no customer was set, and resets the customer
        // id to 0. Setting a different card copies its Id without raising "Customer".
        if (value == null)
        {
          _customerObject = null;
          _customer = 0;
          InvokePropertyChanged("CustomerObject");
          return;
        }
        if (_customerObject != value)
        {
          _customerObject = value;
          _customer = value.Id;
          InvokePropertyChanged("CustomerObject");
        }
      }
    }

    /// <summary>
    /// Subscribers are kept out of binary serialization of the filter.
    /// </summary>
    [field: NonSerialized()]
    public event PropertyChangedEventHandler PropertyChanged;
    private void InvokePropertyChanged(string propertyname)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
      }
    }

    public int? CardId
    {
      get
      {
        // Null means no card filter. When one customer is wanted but none is chosen it returns 0,
        // otherwise the chosen card's id.
        if (SearchBy == CustomerSearchBy.AllCustomers)
        {
          return null;
        }

        if (CustomerObject == null)
        {
          return 0;
        }

        return CustomerObject.Id;
      }
    }

    /// <summary>
    /// Setting this does not change CustomerObject, and CardId reads only CustomerObject, so the
    /// two can differ.
    /// </summary>
    public int Customer
    {
      get { return _customer; }
      set
      {
        if (_customer != value)
        {
          _customer = value;
          InvokePropertyChanged("Customer");
        }
      }
    }
  }
}
