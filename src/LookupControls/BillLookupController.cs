/*
 * Supplies the bill lookup list. Bill lookups come from the context when it already holds them and
 * from the lookup service otherwise. They are optionally narrowed to bills that carry a supplier
 * invoice, then ordered by bill number. Changing SearchFilter resets the loaded data so that the
 * next load applies the new filter.
 */
namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
    using System.Collections.Generic;
    using API;
    using Huxley.API.Entities;
    using ApplicationServices.EasyAdd;
    using Model.Facades.SalesAndPurchases;
    using Model.Interfaces;
    using Presentation.API;
    using Presentation.API.PresentationEntities;
    using System.Linq;

    public class BillLookupController : BaseLookupController<IPresentationLookupService, IBillLookup, UIBillLookup, IPurchaseEvent>
    {
        public BillLookupController()
        {
        }

        private BillLookupFilter _filter;

        public BillLookupFilter SearchFilter
        {
            get
            {
                return _filter;
            }
            set
            {
                // Assigning the filter it already has does nothing, so ResetData runs only on a
                // real change.
                if (_filter != value)
                {
                    _filter = value;
                    ResetData();
                }
            }
        }

        protected override IEnumerable<IBillLookup> GetDataObjectList()
        {
            var billLookups = GetAllBillLookups();

            if (billLookups == null)
            {
                return null;
            }

            // With the SupplierInvoice filter, a bill whose SupplierInvoice is null or empty is
            // dropped; any other filter value keeps every bill.
            if (SearchFilter == BillLookupFilter.SupplierInvoice)
            {
                billLookups = billLookups.Where(a => !string.IsNullOrEmpty(a.SupplierInvoice));
            }

            return billLookups.OrderBy(a => a.BillNumber).ToList();
        }

        private IEnumerable<IBillLookup> GetAllBillLookups()
        {
            IEnumerable<IBillLookup> result;
            if (!Context.TryGetLookupData(out result))
            {
                result = ObjectService.GetAllBillLookups();
            }

            return result;
        }
    }
}
