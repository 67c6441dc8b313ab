/*
 * Drives the sales register screen, which lists invoices, orders and quotes through a
 * SalesRegisterControllerView that owns the data view and its container. A SaleRegisterFilter and
 * a list type are passed to the view. Any property change on the filter, and any deletion, calls
 * InvokeUIRefresh, which resets the context's container and refreshes the view. Each of the event,
 * order and quote services and both helpers is created lazily on first use. The controller also
 * decides whether a secure invoicing banner appears and what it says, based on region, online file
 * state, payment registration and a grace period.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.Model.Context.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    public class SalesRegisterController : BaseController
    {
        private SaleRegisterFilter _filter;
        private SalesRegisterTypes _searchType;
        private IIntSaleEventService _eventService;
        private IIntSaleOrderService _orderService;
        private IIntSaleQuoteService _quoteService;
        private ISecureInvoicingHelper _secureInvoicingHelper;
        private IRbaSurchargeRemovalHelper _rbaSurchargeRemovalHelper;
        private PropertyChangedEventHandler _filterChanged;
        private bool _cantChangeTrans;

        protected override void OnAfterInitializedController()
        {
            // The view controller is created only after initialisation, so the ViewController
            // property depends on this hook having run.
            _presentationController = new SalesRegisterControllerView(Context);
        }

        private SalesRegisterControllerView ViewController
        {
            get { return base.ViewController as SalesRegisterControllerView; }
        }

        protected override void Cleanup()
        {
            // Detaching the handler lets the filter object outlive this controller without calling
            // back into it.
            if (_filter != null)
                _filter.PropertyChanged -= _filterChanged;

            if (ViewController != null)
            {
                ViewController.Dispose();
            }

            base.Cleanup();
        }

        public SalesRegisterTypes ListType
        {
            get { return _searchType; }
            set
            {
                // Setting the same type again does nothing, which avoids an extra refresh.
                if (_searchType == value)
                    return;

                _searchType = value;

                // Before the data view is loaded, only the field changes; the new type reaches the
                // view the next time SetSearchFilter runs.
                if (ViewController.IsDataViewLoaded)
                {
                    ViewController.SetSearchFilter(_filter, _searchType);
                    InvokeUIRefresh();
                }
            }
        }

        public IBindingList DataList
        {
            get { return ViewController.DataView; }
        }

        private IIntSaleEventService EventService
        {
            get { return _eventService ?? (_eventService = Context.CreateService<IIntSaleEventService>()); }
        }

        private IIntSaleOrderService OrderService
        {
            get { return _orderService ?? (_orderService = Context.CreateService<IIntSaleOrderService>()); }
        }

        private IIntSaleQuoteService QuoteService
        {
            get { return _quoteService ?? (_quoteService = Context.CreateService<IIntSaleQuoteService>()); }
        }

        private ISecureInvoicingHelper SecureInvoicingHelper
        {
            get { return _secureInvoicingHelper ?? (_secureInvoicingHelper = new SecureInvoicingHelper(Context)); }
        }

        public IRbaSurchargeRemovalHelper RbaSurchargeRemovalHelper
        {
            get
            {
                return _rbaSurchargeRemovalHelper ?? (_rbaSurchargeRemovalHelper = new RbaSurchargeRemovalHelper(Context));
            }
        }

        /// <summary>
        /// All four conditions must hold: Australasia region, an online file, payments registration
        /// status No, and a grace period end date that is set.
        /// </summary>
        public bool ShouldShowSecureInvoicingBanner()
        {
            return ComplianceRegion == ComplianceRegion.Australasia &&
                   IsOnlineFile &&
                   Context.OnlineRegistration.OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.No &&
                   SecureInvoicingHelper.InvoiceControls.GracePeriodEndDate != null;
        }

        public string GetSecureInvoicingBannerText()
        {
            if (!ShouldShowSecureInvoicingBanner())
                return null;

            // A null result from the helper counts as false, so an unknown date state falls
            // through to the next check.
            if (SecureInvoicingHelper.IsBeforeGracePeriodEndDate() ?? false)
            {
                var remainDays = SecureInvoicingHelper.GetRemainDaysText();
                return string.Format(Languages.SalesRegister_SecureInvoicingBanner_NonExpired_Text, remainDays);
            }

            if (SecureInvoicingHelper.IsAfterGracePeriodEndDate() ?? false)
                return Languages.SalesRegister_SecureInvoicingBanner_Expired_Text;

            // Reached when the helper reports neither before nor after the grace end date, so no
            // banner text is produced.
            return null;
        }

        public void RedirectToUpgradeToSecureInvoicing()
        {
            SecureInvoicingHelper.RedirectToUpgradeToSecureInvoicing("salesRegisterSecureInvoicingBanner");
        }

        public void SetSearchFilter(SaleRegisterFilter filter)
        {
            // One cached delegate is used for both subscribing and unsubscribing the handler.
            if (_filterChanged == null)
                _filterChanged = FilterPropertyChanged;

            // The old filter is unsubscribed first, so changes on a replaced filter no longer
            // trigger refreshes.
            if (_filter != null)
                _filter.PropertyChanged -= _filterChanged;

            _filter = filter;

            if (_filter != null)
                _filter.PropertyChanged += _filterChanged;

            ViewController.SetSearchFilter(filter, ListType);
        }

        private void FilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InvokeUIRefresh();
        }

        public bool TransactionsCantBeChanged
        {
            get
            {
                // The last known value is remembered, so while preferences are unavailable the
                // previous answer is returned (false if none was ever read).
                if (CompanyPreferences != null)
                    _cantChangeTrans = !CompanyPreferences.ChangeableTransactions;
                return _cantChangeTrans;
            }
        }

        public bool HasForeignSales
        {
            get
            {
                // False when the data view is not a summary list; otherwise true if at least one
                // row has a foreign currency id.
                return (ViewController.DataView is UIObjectBindingList<UISaleRegister, ISaleRegisterSummary> objList) && objList.Any(a => a.ForeignCurrencyId != null);
            }
        }

        public List<KeyValuePair<CustomerSearchBy, string>> GetSearchByList()
        {
            var searchByList = new List<KeyValuePair<CustomerSearchBy, string>>()
            {
                new KeyValuePair<CustomerSearchBy, string>(CustomerSearchBy.AllCustomers,
                    CustomerSearchBy.AllCustomers.GetLocalisedText(ProductProfile)),
                new KeyValuePair<CustomerSearchBy, string>(CustomerSearchBy.Customer,
                    CustomerSearchBy.Customer.GetLocalisedText(ProductProfile))
            };

            return searchByList;
        }

        public UISaleEvent GetInvoice(int id)
        {
            var invoice = EventService.GetItemById(id);
            return new UISaleEvent(invoice);
        }

        public bool IsHistoricalSale(int id)
        {
            var invoice = EventService.GetItemById(id);
            return invoice != null && invoice.IsHistorical;
        }

        public UISaleOrder GetOrder(int id)
        {
            var order = OrderService.GetItemById(id);
            return new UISaleOrder(order);
        }

        public UISaleQuote GetQuote(int id)
        {
            var quote = QuoteService.GetItemById(id);
            return new UISaleQuote(quote);
        }

        public void DeleteItem(IUISalesRegister item)
        {
            // The sale type decides which service deletes the id; a type other than Invoice, Quote
            // or Order deletes nothing but still triggers a refresh.
            if (item.SaleType == "Invoice")
            {
                EventService.DeleteItem(item.Id);
            }

            if (item.SaleType == "Quote")
            {
                QuoteService.DeleteItem(item.Id);
            }

            if (item.SaleType == "Order")
            {
                OrderService.DeleteItem(item.Id);
            }

            InvokeUIRefresh();
        }

        public bool IsPurgeTransaction(int businessEventId)
        {
            // Looks the event up in the view's loaded container, so only rows already loaded can
            // be found.
            ISaleRegisterSummary summary = ViewController._salesRegisterContainer?.SaleRegisters?.FirstOrDefault(x => x.Id == businessEventId);

            // An event missing from the loaded rows is treated as a purge transaction; one with a
            // creating screen defers to that screen's rule, and one without is not.
            if (summary == null)
                return true;
            else if (summary.CreatedByScreen != null)
                return ((WindowID)summary.CreatedByScreen).IsPurgeTransaction();
            return false;
        }

        public void InvokeUIRefresh()
        {
            // Refreshes only when the context is a SalesRegisterContext; for other contexts the
            // call does nothing.
            var salesRegisterContext = Context as SalesRegisterContext;
            if (salesRegisterContext != null)
            {
                // The container is reset before the view refreshes, so the view reloads current
                // data and not cached rows.
                salesRegisterContext.ResetContainer();
                ViewController.RefreshDataView();
            }
        }
    }
}
