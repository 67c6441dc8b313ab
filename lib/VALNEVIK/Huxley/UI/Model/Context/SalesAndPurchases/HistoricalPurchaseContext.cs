/*
 * Loads historical purchases into containers for the screen and keeps the last one in _container.
 * Every load replaces it, including with null when the id is not found. Each container is built by
 * Container, which adds the default supplier tax code, whether the purchase may be edited
 * financially, and the next purchase number.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context.SalesAndPurchases
{
    /// <summary>
    /// The session of the historical purchase screen: a new bill owed before the conversion date,
    /// a stored one or its reversal, with the company's default supplier tax code and the next
    /// purchase number. The container last loaded is kept.
    /// </summary>
    public class HistoricalPurchaseContext : UIContext
    {
        private IHistoricalPurchaseContainer _container;

        public HistoricalPurchaseContext(IUIContext context) : base(context)
        {
        }

        private IIntPurchaseEventService Bills => CreateService<IIntPurchaseEventService>();

        public IHistoricalPurchaseContainer GetContainerObject()
        {
            // Creates a new purchase only while none has been loaded, so repeated calls return the
            // same container.
            return _container ?? (_container = GetNewContainerObject());
        }

        public IHistoricalPurchaseContainer GetNewContainerObject()
        {
            // The cast to Data.PurchaseEvent throws InvalidCastException if the service returns
            // another type.
            var purchase = (Data.PurchaseEvent)Bills.GetNewItem();
            purchase.IsHistorical = true;
            return _container = Container(purchase);
        }

        public IHistoricalPurchaseContainer GetContainerObjectById(int id)
        {
            var purchase = Bills.GetItemById(id);
            return _container = purchase == null ? null : Container(purchase);
        }

        public IHistoricalPurchaseContainer GetReversalContainerObject(int id)
        {
            var purchase = Bills.GetItemById(id);
            if (purchase == null)
            {
                return _container = null;
            }
            var reversal = (Data.PurchaseEvent)Bills.GetReversal(purchase);
            // The reversal's total is the original's total negated and its date is the original's,
            // so a bill of 250 gives a reversal of -250 with the same date.
            reversal.TotalAmount = -purchase.TotalAmount;
            reversal.DateOccurred = purchase.DateOccurred;
            return _container = Container(reversal);
        }

        private IHistoricalPurchaseContainer Container(IPurchaseEvent purchase)
        {
            // The tax code is looked up by the id held in the settings. NextEventId is computed
            // from all stored purchases each time a container is built.
            var defaultTaxCodeId = Settings.DefaultSupplierTaxStatusTaxCodeId;
            return new HistoricalPurchaseContainer
            {
                HistoricalPurchase = purchase,
                DefaultSupplierTaxStatusTaxCode = CreateService<VALNEVIK.Huxley.API.Services.Entities.ITaxCodeService>().GetItemById(defaultTaxCodeId),
                IsFinanciallyEditable = Bills.IsFinanciallyEditable(purchase),
                NextEventId = PurchaseRules.NextNumber(Database.Table<Data.PurchaseEvent>())
            };
        }
    }
}
