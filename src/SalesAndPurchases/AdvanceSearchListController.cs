/*
 * Returns the unpaid items for an advance search list: customer invoices or supplier bills with a
 * balance due above zero, chosen by the CardSearchType passed as the controller's first parameter.
 * Each list comes from a short-lived lookup controller that is disposed as soon as its rows are
 * copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.IAPI;
using VALNEVIK.Huxley.UI.API.Attributes;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Description;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.LookupControls;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;

namespace VALNEVIK.Huxley.UI.Controllers.SalesAndPurchases
{
    /// <summary>
    /// The constructor attribute declares CardSearchType as the single non-trigger parameter, which
    /// ListType reads back at index 0.
    /// </summary>
    [HuxleyController(StartupScreen.NotSet)]
    [HuxleyControllerDescription(
        Description = "Controller to handle the View for Advance Search List",
        BaseController = "SingleEntityController",
        BaseProxy = "ISingleEntityController")]
    [HuxleyControllerTriggers(
        SendsTo = new Type[] { },
        ListensTo = new Type[] { },
        Notifications = new Type[] { })]
    [HuxleyControllerAssociation(
        LinkedProxiesAndBroadcastEvents = new Type[] { },
        BlackListedEntities = new Type[] { })]
    [HuxleyControllerConstructor(
        Description = "",
        NonTriggerParameterTypes = new Type[] { typeof(VALNEVIK.Huxley.UI.API.Enums.CardSearchType) })]
    public sealed class AdvanceSearchListController : BaseController
    {
        #region Actions

        //method used to get details of Customer invoice list from InvoiceLookupController class
        private IEnumerable<UIInvoiceLookup> GetCustomerInvoiceList()
        {
            // ToList runs inside the using block, so the filtered rows are copied before the
            // lookup controller is disposed; invoices with a zero or negative balance are left
            // out.
            using (var controller = this.ConstructController<InvoiceLookupController>())
                return controller.DataList.Where(a => a.BalanceDue > 0).ToList();
        }
        //method used to get details of Supplier Bill list from BillLookupController class
        private IEnumerable<UIBillLookup> GetSupplierBillList()
        {
            // As with invoices, the bills are copied before disposal and only those with a
            // positive balance due remain.
            using (var controller = this.ConstructController<BillLookupController>())
                return controller.DataList.Where(a => a.BalanceDue > 0).ToList();
        }

        #endregion

        #region Public Properties

        public IEnumerable<VALNEVIK.Huxley.UI.API.Base.IUIObject> GetItemList()
        {
            // Any search type other than Customer or Supplier gives an empty sequence rather than
            // null.
            switch (this.ListType)
            {
                case CardSearchType.Customer:
                    return GetCustomerInvoiceList();
                case CardSearchType.Supplier:
                    return GetSupplierBillList();
                default:
                    return Enumerable.Empty<IUIObject>();
            }
        }
        public CardSearchType ListType
        {
            // Reads entity parameter 0 as a CardSearchType on every access.
            get { return EntInfo.GetParameter<CardSearchType>(0); }
        }

        #endregion
    }
}
