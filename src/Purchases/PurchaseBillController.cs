/*
 * Drives the purchase register list of bills, orders and quotes, and connects a page-supplied
 * filter, a list type and a PurchaseBillControllerView. SetSearchFilter subscribes to the filter,
 * so every later filter property change runs InvokeUIRefresh, which resets the register context's
 * container and then reloads the view's data. Deleting and loading items go to one of three lazily
 * created services, chosen by the item's purchase type. Purge checks look a business event up
 * either in the view's loaded register container or through the presentation service. Cleanup
 * detaches the filter handler and disposes the view.
 */
namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using VALNEVIK.Huxley.API;
    using VALNEVIK.Huxley.API.Entities;
    using VALNEVIK.Huxley.API.Enums;
    using VALNEVIK.Huxley.API.Services.Accounting;
    using VALNEVIK.Huxley.API.Services.Core;
    using VALNEVIK.Huxley.API.Services.Entities;
    using VALNEVIK.Huxley.API.Services.OrderQuote;
    using VALNEVIK.Huxley.ApplicationServices.Container.API;
    using VALNEVIK.Huxley.Presentation.API;
    using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
    using VALNEVIK.Huxley.UI.API.Base;
    using VALNEVIK.Huxley.UI.API.Enums;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents;
    using VALNEVIK.Huxley.UI.Model;
    using VALNEVIK.Huxley.UI.Model.Base;
    using VALNEVIK.Huxley.UI.Model.Context;
    using VALNEVIK.Huxley.API.Core.Validation;
    using VALNEVIK.Huxley.UI.Model.Facades.Events;
    using VALNEVIK.Huxley.UI.Model.Interfaces;
    using VALNEVIK.Huxley.UI.Utilities;

    /// <summary>
    /// The PurchaseBillController is used to manage the PurchaseRegister which contains bills, orders and quotes.
    /// </summary>
    public class PurchaseBillController : BaseController
    {
        #region Initialised Members

        /// <summary>
        /// Current filter; it is null until SetSearchFilter is called, and is replaced on each
        /// call.
        /// </summary>
        private PurchaseRegisterFilter _filter;
        private PurchaseRegisterTypes _searchType;
        private IIntPurchaseEventService _eventService;
        private IIntPurchaseOrderService _orderService;
        private IIntPurchaseQuoteService _quoteService;

        /// <summary>
        /// Cached delegate, so the same instance that was added to a filter's PropertyChanged can
        /// later be removed from it.
        /// </summary>
        private PropertyChangedEventHandler _filterChanged;

        /// <summary>
        /// Last value read from the preferences, returned unchanged when CompanyPreferences is null
        /// (false at first).
        /// </summary>
        private bool _cantChangeTrans;

        #endregion

        #region Construct/Initialize/Cleanup

        protected override void OnAfterInitializedController()
        {
            // Every ViewController use in this class goes through this view instance.
            _presentationController = new PurchaseBillControllerView(Context);
        }

        // reinterpret the ViewController as PurchaseBillControllerView
        private PurchaseBillControllerView ViewController
        {
            // The 'as' cast gives null if the base view controller is some other type.
            get { return base.ViewController as PurchaseBillControllerView; }
        }

        protected override void Cleanup()
        {
            //unhook property changing event handler
            if (_filter != null)
            {
                // Removing the handler drops the filter's reference to this controller, so later
                // filter changes cannot refresh a cleaned-up view.
                _filter.PropertyChanged -= _filterChanged;
            }

            // Dispose the ViewController
            if (ViewController != null)
            {
                // The view is disposed before base.Cleanup runs.
                ViewController.Dispose();
            }

            base.Cleanup();
        }

        #endregion

        #region Properties

        public PurchaseRegisterTypes ListType
        {
            get { return _searchType; }
            set
            {
                // Setting the same value again does nothing.
                if (_searchType != value)
                {
                    _searchType = value;
                    // Before the data view is loaded the new type is only stored; the next
                    // SetSearchFilter call passes it to the view.
                    if (ViewController.IsDataViewLoaded)
                    {
                        ViewController.SetSearchFilter(_filter, _searchType);
                        InvokeUIRefresh();
                    }
                }
            }
        }

        public IBindingList DataList
        {
            get { return ViewController.DataView; }
        }

        public bool HasForeignPurchases
        {
            get
            {
                // The cast gives null, and so false, when the data view is not a list of
                // UIPurchaseRegister rows.
                var dataList = ViewController.DataView as UIObjectBindingList<UIPurchaseRegister, IPurchaseRegisterSummary>;

                // True when at least one row has a currency code that is not null, empty or
                // whitespace.
                return dataList != null && dataList.Any(a => !String.IsNullOrWhiteSpace(a.ForeignCurrencyCode));
            }
        }

        public bool ShowCurrency
        {
            get { return CompanyPreferences != null && CompanyPreferences.UseMultiCurrency2; }
        }

        /// <summary>
        /// Checks if the transaction is a Purge Transaction using the BusinessEventID
        /// and the WindowID of the screen that created it.
        /// </summary>
        /// <param name="businessEventId">The BusinessEventID associated with the UIPurchaseEvent that was created in this Screen.</param>
        /// <returns>Returns true if the transaction is not found or was created in a Window that is considered as a "Purge Transaction".</returns>
        public bool IsPurgeTransaction(int businessEventId)
        {
            // Searches only the registers already loaded in the view's container; a null container
            // or list counts as not found.
            var businessEventSummary = ViewController.PurchaseRegisterContainer?.PurchaseRegisters?.FirstOrDefault(x => x.Id == businessEventId);
            if (businessEventSummary == null)
            {
                // A transaction missing from the loaded list is treated as purged.
                return true;
            }

            if (businessEventSummary.CreatedByScreen == null)
            {
                // An event with no recorded screen is never treated as purged.
                return false;
            }

            return ((WindowID)businessEventSummary.CreatedByScreen).IsPurgeTransaction();
        }

        public bool DisplayPurgeTransactionError(int businessEventId)
        {
            // Unlike IsPurgeTransaction, this asks the presentation service, so it sees events
            // outside the loaded list; it shows at most one message and returns true when the
            // caller should not open the transaction.
            var businessEvent = Context.CreateService<IPresentationService>(false).GetBaseBusinessEventSummaryById(businessEventId);

            //return true if it does not yet exist
            if (businessEvent == null)
            {
                MessageBoxAlert.Show(MessageBoxAlertType.Info, "The selected transaction is no longer available.");
                return true;
            }

            if (businessEvent.CreatedByScreen == null)
            {
                return false;
            }

            if (!((WindowID)businessEvent.CreatedByScreen).IsPurgeTransaction())
            {
                return false;
            }

            MessageBoxAlert.Show(MessageBoxAlertType.Info, "This transaction cannot be displayed because its details have been purged.");
            return true;
        }

        #endregion

        #region Service Objects

        private IIntPurchaseEventService EventService
        {
            // Each service is created on first use through the context and then reused for the
            // controller's lifetime.
            get { return _eventService ?? (_eventService = Context.CreateService<IIntPurchaseEventService>(false)); }
        }

        private IIntPurchaseOrderService OrderService
        {
            get { return _orderService ?? (_orderService = Context.CreateService<IIntPurchaseOrderService>(false)); }
        }

        private IIntPurchaseQuoteService QuoteService
        {
            get { return _quoteService ?? (_quoteService = Context.CreateService<IIntPurchaseQuoteService>(false)); }
        }
        
        #endregion

        #region Public Methods
        /// <summary>
        /// This sets the search filter and assigns a handler for the PropertyChanged event.
        /// </summary>
        /// <param name="filter">A PurchaseRegisterFilter that has been setup in the page </param>
        public void SetSearchFilter(PurchaseRegisterFilter filter)
        {
            if (_filterChanged == null)
            {
                // Created only once so that the delegate removed below equals the one added
                // earlier.
                _filterChanged = FilterPropertyChanged;
            }
            
            // if there's an older filter, remove property changed handler
            if (_filter != null)
            {
                // Detaches the previous filter so its changes no longer trigger refreshes.
                _filter.PropertyChanged -= _filterChanged;
            }
                
            _filter = filter;

            // A null filter is accepted: nothing is subscribed, but null is still passed to the
            // view.
            if (_filter != null)
            {
                _filter.PropertyChanged += _filterChanged;
            }

            // The view receives the current ListType together with the filter.
            ViewController.SetSearchFilter(filter, ListType);
        }

        /// <summary>
        /// method to refresh view if filter properties values changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any single property change on the filter causes a full reload.
            InvokeUIRefresh();
        }

        public bool TransactionsCantBeChanged
        {
            get
            {
                if (CompanyPreferences != null)
                {
                    // Refreshed from the preferences on every read; inverts
                    // ChangeableTransactions.
                    _cantChangeTrans = !CompanyPreferences.ChangeableTransactions;
                }

                return _cantChangeTrans;
            }
        }

        
        #endregion

        
        #region Working with filter objects and properties

        public List<KeyValuePair<SupplierSearchBy, string>> GetSearchByList()
        {
            // Two entries in fixed order, AllSuppliers then Supplier, each paired with its text
            // localised for the current ProductProfile.
            return new List<KeyValuePair<SupplierSearchBy, string>>
                       {
                           new KeyValuePair<SupplierSearchBy, string>(SupplierSearchBy.AllSuppliers,
                                                                      SupplierSearchBy.AllSuppliers.GetLocalisedText(
                                                                          ProductProfile)),
                           new KeyValuePair<SupplierSearchBy, string>(SupplierSearchBy.Supplier,
                                                                      SupplierSearchBy.Supplier.GetLocalisedText(
                                                                          ProductProfile))
                       };
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Returns FormattingFail when the delete completes, when the item's PurchaseType matches
        /// none of the three cases, when no validation result has Error severity, or when the first
        /// error is PurchaseEventUsed; exceptions of any other type propagate to the caller.
        /// </summary>
        public int DeleteItem(IUIPurchaseRegister item)
        {
            try
            {
                // PurchaseType is matched as an exact, case-sensitive string to pick the service.
                switch (item.PurchaseType)
                {
                    case "Bill":
                        EventService.DeleteItem(item.Id);
                        break;
                    case "Quote":
                        QuoteService.DeleteItem(item.Id);
                        break;
                    case "Order":
                        OrderService.DeleteItem(item.Id);
                        break;
                }
            }
            catch (Huxley.API.HuxleyValidationException ex)
            {
                // Only the first Error-severity result is examined; warnings are ignored.
                var validResultToLook = ex.ValidationResults.FirstOrDefault(vr => vr.Severity == Huxley.API.Core.Validation.Severity.Error);
                if (validResultToLook != null && validResultToLook.Code != ValidationCodes.PurchaseEventUsed)
                {
                    // Any other validation error code is returned so the caller can report it.
                    return validResultToLook.Code;
                }
            }

            return ValidationCodes.FormattingFail;
        }

        public UIPurchaseEvent GetBill(int id)
        {
            // Each Get method wraps the service result in a new UI object; nothing is cached here.
            return new UIPurchaseEvent(EventService.GetItemById(id));
        }

        public UIPurchaseOrder GetOrder(int id)
        {
            return new UIPurchaseOrder(OrderService.GetItemById(id));
        }

        public UIPurchaseQuote GetQuote(int id)
        {
            return new UIPurchaseQuote(QuoteService.GetItemById(id));
        }

        public Boolean IsOrderItemType(int id)
        {
            return OrderService.IsPurchaseOrderItemLayout(id);
        }

        #endregion

        #region Refresh Methods

        public void InvokeUIRefresh()
        {
            // Refreshing does nothing unless the context is a PurchaseRegisterContext.
            var context = Context as PurchaseRegisterContext;
            if (context == null)
            {
                return;
            }

            // The container is reset first and the data view refreshed after it.
            context.ResetContainer();
            ViewController.RefreshDataView();
        }

        #endregion
    }
}
