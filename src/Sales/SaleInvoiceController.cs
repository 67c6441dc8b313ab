/*
 * Supplies the UI with sale events split into open and closed invoices, narrowed by a register
 * filter. Setting the filter looks up its customer id as a card, attaches the wrapped card to the
 * filter and resets loaded data. GetInvoices then compares each event's card id against that
 * attached object. Each invoice query reads every item from the event service and filters the
 * results in memory.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    public class SaleInvoiceController :
       BaseControllerEvent<IIntSaleEventService, ISaleEvent, UISaleEventList, UISaleEvent>
    {
        private SaleRegisterFilter _saleInvoiceFilter;

        public SaleRegisterFilter SaleInvoiceFilter
        {
            get { return _saleInvoiceFilter; }
            // Assigning a filter resolves its Customer id to a card once, so later queries can
            // match on CustomerObject.Id without another service call.
            set
            {
                _saleInvoiceFilter = value;
                var id = value.Customer;
                var card = Context.CreateService<IIntCardService>().GetItemById(id);
                // When no card matches, CustomerObject keeps whatever value the incoming filter
                // already held.
                if (card != null)
                {
                    var uiCard = new UICard(card);
                    SetupUIModel(uiCard);
                    _saleInvoiceFilter.CustomerObject = uiCard;
                }

                // Clears previously loaded data so the next read applies the new filter.
                ResetData();
            }
        }

        public bool TransactionsCantBeChanged
        {
            // Stays false when no company preferences are loaded; otherwise it is true only when
            // preferences forbid changing transactions.
            get { return CompanyPreferences != null && !CompanyPreferences.ChangeableTransactions; }
        }

        protected override IEnumerable<ISaleEvent> GetDataObjectList()
        {
            return ObjectService.GetAllItems();
        }

        public UISaleEventList GetOpenInvoices()
        {
            return GetInvoices(true);
        }

        public UISaleEventList GetClosedInvoices()
        {
            return GetInvoices(false);
        }

        public List<KeyValuePair<CustomerSearchBy, string>> GetSearchByList()
        {
            var complianceRegion = ComplianceRegion;
            var searchByList = new List<KeyValuePair<CustomerSearchBy, string>>()
            {
                new KeyValuePair<CustomerSearchBy, string>(CustomerSearchBy.AllCustomers,
                    CustomerSearchBy.AllCustomers.GetLocalisedText(ProductProfile)),
                new KeyValuePair<CustomerSearchBy, string>(CustomerSearchBy.Customer,
                    CustomerSearchBy.Customer.GetLocalisedText(ProductProfile))
            };

            return searchByList;
        }

        /// <summary>
        /// Both date bounds are inclusive, so an event dated exactly on FromDate or ToDate is
        /// returned.
        /// </summary>
        private UISaleEventList GetInvoices(bool IsOpen)
        {
            var allItems = ObjectService.GetAllItems()
                .Where(x => x.IsOpen == IsOpen)
                .Where(x => x.DateOccurred >= SaleInvoiceFilter.FromDate &&
                            x.DateOccurred <= SaleInvoiceFilter.ToDate);

            // With AllCustomers no card filter is applied; any other search mode restricts the
            // results to one card.
            if (SaleInvoiceFilter.SearchBy != CustomerSearchBy.AllCustomers)
            {
                if (SaleInvoiceFilter.CustomerObject != null)
                {
                    allItems = allItems.Where(x => x.CardId == SaleInvoiceFilter.CustomerObject.Id);
                }
                else
                {
                    // When customer search is chosen but no card was resolved, only events without
                    // a card are kept, not all events.
                    allItems = allItems.Where(x => x.CardId == null);
                }
            }

            var list = new UISaleEventList(allItems);
            // The new list is set up against this controller's UI model before it is handed out.
            SetupUIModel(list);

            return list;
        }
    }
}
