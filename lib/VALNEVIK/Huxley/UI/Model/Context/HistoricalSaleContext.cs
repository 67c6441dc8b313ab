/*
 * Builds containers for historical sale invoices. A container can hold a new historical invoice, a
 * stored invoice, or the reversal of a stored invoice. Every builder stores its result in
 * _container, which the parameterless GetContainerObject returns and which it fills with a new
 * invoice when empty. Container adds the customer lookup, whether the sale can be changed
 * financially, and the next sales invoice number.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the historical sale screen: a new invoice owed before the conversion date, a
    /// stored one with its customer or its reversal, with the next invoice number. The container
    /// last loaded is kept.
    /// </summary>
    public class HistoricalSaleContext : UIContext
    {
        /// <summary>
        /// Set by every builder, including to null when a requested invoice is not found.
        /// </summary>
        private IHistoricalSaleContainer _container;

        public HistoricalSaleContext(IUIContext context) : base(context)
        {
        }

        /// <summary>
        /// A new service is created on every access to this property.
        /// </summary>
        private IIntSaleEventService Invoices => CreateService<IIntSaleEventService>();

        public IHistoricalSaleContainer GetContainerObject()
        {
            return _container ?? (_container = GetNewContainerObject());
        }

        public IHistoricalSaleContainer GetNewContainerObject()
        {
            // IsHistorical is set on the concrete Data.SaleEvent obtained from the new item.
            var sale = (Data.SaleEvent)Invoices.GetNewItem();
            sale.IsHistorical = true;
            return _container = Container(sale);
        }

        public IHistoricalSaleContainer GetContainerObject(int id)
        {
            var sale = Invoices.GetItemById(id);
            // A missing invoice both clears the kept container and returns null.
            return _container = sale == null ? null : Container(sale);
        }

        public IHistoricalSaleContainer GetReversalContainerObject(int id)
        {
            var sale = Invoices.GetItemById(id);
            if (sale == null)
            {
                // Same as a missing invoice in GetContainerObject(int): the kept container is
                // cleared.
                return _container = null;
            }
            var reversal = (Data.SaleEvent)Invoices.GetReversal(sale);
            // The reversal negates the original total and keeps its date, so an invoice of 250.00
            // gives a reversal of -250.00 on the same day.
            reversal.TotalAmount = -sale.TotalAmount;
            reversal.DateOccurred = sale.DateOccurred;
            return _container = Container(reversal);
        }

        private IHistoricalSaleContainer Container(ISaleEvent sale)
        {
            // Stays null when the sale has no card or the lookup fails.
            ICardLookup card = null;
            if (sale.CardId.HasValue)
            {
                TryGetLookupObject(sale.CardId.Value, out card);
            }
            return new HistoricalSaleContainer
            {
                HistoricalSale = sale,
                Card = card,
                isFinanciallyEditable = Invoices.IsFinanciallyEditable(sale),
                NextEventId = SaleRules.NextNumber(Database, VALNEVIK.Huxley.API.Enums.IdentifierSequenceEventType.SalesInvoice)
            };
        }
    }
}
