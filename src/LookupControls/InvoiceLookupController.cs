/*
 * Builds the invoice list for a lookup control. GetDataObjectList gets invoice lookups through
 * GetAllInvoiceLookups, which reads the context's lookup cache and falls back to the lookup
 * service. When SearchFilter is CustomerPO it keeps only invoices that have a customer PO, then
 * sorts by invoice number. Changing SearchFilter calls ResetData.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;


namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
  /// <summary>
  /// Invoice presentation controller.
  /// </summary>
  public class InvoiceLookupController : BaseLookupController<IPresentationLookupService,
                                                  IInvoiceLookup,
                                                  UIInvoiceLookup,
                                                  ISaleEvent>
  {
    #region variables

    private InvoiceLookupFilter _filter;

    #endregion

    #region public methods   
    
    /// <summary>
    /// Gets or sets the search filter.
    /// </summary>
    /// <value>The current search filter.</value>
    public InvoiceLookupFilter SearchFilter
    {
      get { return _filter; }
      set
      {
        // Assigning the current value again skips ResetData.
        if (_filter != value)
        {
          _filter = value;
          ResetData();
        }
      }
    }

    #endregion
    #region protected methods

    /// <summary>
    /// Gets the data list.
    /// </summary>
    /// <returns>An IEnumerable list of data objects</returns>
    protected override IEnumerable<IInvoiceLookup> GetDataObjectList()
    {
      var list = GetAllInvoiceLookups();

      // A null source passes through as null rather than an empty list.
      if (list == null)
      {
        return null;
      }

      // Any other filter value keeps every invoice.
      if (SearchFilter == InvoiceLookupFilter.CustomerPO)
      {
        list = list.Where(a => !string.IsNullOrEmpty(a.CustomerPO));
      }

      // ToList runs the deferred filter and sort once here, not on each later enumeration.
      return list.OrderBy(a => a.InvoiceNumber).ToList();
    }

    private IEnumerable<IInvoiceLookup> GetAllInvoiceLookups()
    {
      IEnumerable<IInvoiceLookup> list;

      // The service is queried only when the cache has no invoice lookups.
      if (!Context.TryGetLookupData(out list))
      {
        list = ObjectService.GetAllInvoiceLookups();
      }
      
      return list;
    }

    #endregion
  }
}
