/*
 * Supports the enter-sales screen for quotes, orders and invoices by deriving the sale type,
 * layout and editing modes from the entity info and the session store. The entity parameters are
 * read as an object array: index 0 can preset the form type or layout, index 1 can hold a schedule
 * list and index 2 an action parameter. OnAfterInitializedController uses indexes 1 and 2 to set
 * the edit-template and recurring flags, which later checks such as
 * ShouldOnlineInvoiceButtonsVisible read. The chosen layout and sale type persist in the session
 * store, and Context is the base context viewed as IEnterSaleContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Api.Entities;
using VALNEVIK.Huxley.Services.Api.Entities.Sales;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Entities;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.API.Utilities;
using VALNEVIK.Huxley.UI.API.View.ControlTypes;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Facades.Factories.StrategyFactories;
using VALNEVIK.Huxley.UI.Controllers.Facades.Strategies;
using VALNEVIK.Huxley.UI.Controllers.Facades.Strategies.EnableSaleLines;
using VALNEVIK.Huxley.UI.Controllers.Facades.Strategies.UpdateAccount;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Controllers.Helpers.Finders;
using VALNEVIK.Huxley.UI.Controllers.Presenters;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.EnterSales;
using VALNEVIK.Huxley.UI.Model.EnterSales.AllocateTaxAmount;
using VALNEVIK.Huxley.UI.Model.Facades.Enums.ControlTypes;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.Events.Sales;
using VALNEVIK.Huxley.UI.Model.Facades.Sales.CustomerMemberships.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.Strategies.Sales.LineItems;
using VALNEVIK.Huxley.UI.Model.Structs;
using VALNEVIK.Huxley.UI.Model.Structs.Conditions;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.UI.Wrappers;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    /// <summary>
    /// Holds the display state of a payment schedule button: visibility, enabled state, caption and
    /// an optional message whose severity may be left null.
    /// </summary>
    public class PaymentScheduleButtonState
    {
        public bool IsVisible { get; set; }
        public bool IsEnabled { get; set; }
        public string ButtonText { get; set; }
        public string Message { get; set; }
        public Severity? MessageSeverity { get; set; }
        public bool OpenOnlinePaymentsRequiredDialogOnClick { get; set; }
    }

    public class EnterSalesController : BaseController
    {
        private IRbaSurchargeRemovalHelper _rbaSurchargeRemovalHelper;

        public IEnterSaleContext Context
        {
            get { return base.Context as IEnterSaleContext; }
        }

        public EnterSalesFormType EnterSaleFormType
        {
            get { return Context.SaleFormType; }
            set { Context.SaleFormType = value; }
        }

        /// <summary>
        /// Maps the current form type to the name of its identifier key; a form type without a case
        /// here throws ArgumentOutOfRangeException.
        /// </summary>
        public string SaleTypeKey
        {
            get
            {
                switch (Context.SaleFormType)
                {
                    case EnterSalesFormType.Quote:
                        return "QuoteUID";
                    case EnterSalesFormType.Order:
                        return "OrderUID";
                    case EnterSalesFormType.Invoice:
                        return "InvoiceUID";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public LayoutType LastSelectedLayout
        {
            get
            {
                // A company DefaultSaleLayout of -1 means no default is set, so Service is used;
                // any other value is cast to LayoutType.
                LayoutType layoutType =
                    CompanySettings.DefaultSaleLayout != -1 ?
                        (LayoutType)CompanySettings.DefaultSaleLayout
                        : LayoutType.Service;
                // The computed default is passed as the fallback, so a layout stored in the
                // session overrides the company setting. For example, DefaultSaleLayout -1 and
                // nothing stored gives Service.
                layoutType = SessionStore.Get(StoreKeys.SaleLayout, layoutType);
                return layoutType;
            }
            set
            {
                SessionStore.SetObject(StoreKeys.SaleLayout, value);
            }
        }

        public IRbaSurchargeRemovalHelper RbaSurchargeRemovalHelper
        {
            get
            {
                // Built on first access from the current Context and cached in the field, so later
                // reads reuse the same helper instance.
                return _rbaSurchargeRemovalHelper ?? (_rbaSurchargeRemovalHelper = new RbaSurchargeRemovalHelper(Context));
            }
        }

        public bool IsInEditTemplateMode { get; private set; }

        public bool IsInRecurringMode { get; private set; }

        public bool MustExitOnSave { get; set; }

        public IScheduleList EditTemplateSource { get; private set; }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();
            // Both flags are reset before the parameters are inspected, so a controller
            // initialized again does not keep a mode from an earlier run.
            IsInEditTemplateMode = false;
            IsInRecurringMode = false;

            if (EntInfo.Parameters != null)
            {
                // Mode detection needs at least three parameters, and element 1 must be an
                // IScheduleList; otherwise both modes stay off.
                if (((object[])EntInfo.Parameters).Count() >= 3)
                {
                    var scheduleList = ((object[])EntInfo.Parameters)[1] as IScheduleList;

                    if (scheduleList != null)
                    {
                        // Element 2 can be an invoice, order or quote action parameter; each test
                        // casts only when the type matches and otherwise compares that enum's zero
                        // value. Edit template is checked first, so it wins over recurring.
                        if ((((object[])EntInfo.Parameters)[2] is SaleInvoiceActionParameter ? (SaleInvoiceActionParameter)((object[])EntInfo.Parameters)[2] : 0) == SaleInvoiceActionParameter.EditTemplate
                            || (((object[])EntInfo.Parameters)[2] is SaleOrderActionParameter ? (SaleOrderActionParameter)((object[])EntInfo.Parameters)[2] : 0) == SaleOrderActionParameter.EditTemplate
                            || (((object[])EntInfo.Parameters)[2] is SaleQuoteActionParameter ? (SaleQuoteActionParameter)((object[])EntInfo.Parameters)[2] : 0) == SaleQuoteActionParameter.EditTemplate)
                        {
                            // Only edit-template mode keeps the schedule list; both modes set
                            // MustExitOnSave.
                            EditTemplateSource = scheduleList;
                            IsInEditTemplateMode = true;
                            MustExitOnSave = true;
                        }
                        else if ((((object[])EntInfo.Parameters)[2] is SaleInvoiceActionParameter ? (SaleInvoiceActionParameter)((object[])EntInfo.Parameters)[2] : 0) == SaleInvoiceActionParameter.RecurringInv
                            || (((object[])EntInfo.Parameters)[2] is SaleOrderActionParameter ? (SaleOrderActionParameter)((object[])EntInfo.Parameters)[2] : 0) == SaleOrderActionParameter.RecurringOrder
                            || (((object[])EntInfo.Parameters)[2] is SaleQuoteActionParameter ? (SaleQuoteActionParameter)((object[])EntInfo.Parameters)[2] : 0) == SaleQuoteActionParameter.RecurringQuote)
                        {
                            IsInRecurringMode = true;
                            MustExitOnSave = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only for sale event entities in Update mode, outside the Miscellaneous layout and
        /// not while editing a template. For example, a new invoice in Create mode gives false.
        /// </summary>
        public bool ShouldOnlineInvoiceButtonsVisible(LayoutType currentLayoutType)
        {
            if ((EntInfo.EntityType == typeof(UISaleEvent) || EntInfo.EntityType == typeof(ISaleEvent)) && currentLayoutType != LayoutType.Miscellaneous && !IsInEditTemplateMode)
                return EntInfo.Mode == EditMode.Update;
            return false;
        }

        public bool IsSaleEventReconciled()
        {
            // An Id of zero or less is treated as an unsaved sale and returns false without a
            // lookup.
            int entityId = Convert.ToInt32(EntInfo.Id);
            // The reconciled check runs only when the ChangeableTransactions preference is on;
            // otherwise the result is false.
            if (entityId > 0 && CompanyPreferences.ChangeableTransactions)
            {
                var saleEventContainer = Context.GetSaleEventContainerById(entityId, false);
                return saleEventContainer != null && saleEventContainer.IsSaleEventReconciled;
            }
            return false;
        }

        /// <summary>
        /// Returns one pair per EnterSalesFormType value in enum order, each with its text
        /// localised for the product profile.
        /// </summary>
        public List<KeyValuePair<EnterSalesFormType, string>> GetSaleTypes()
        {
            var saleTypes = new List<KeyValuePair<EnterSalesFormType, string>>();
            foreach (EnterSalesFormType saleType in Enum.GetValues(typeof(EnterSalesFormType)))
            {
                saleTypes.Add(new KeyValuePair<EnterSalesFormType, string>(saleType, saleType.GetLocalisedText(ProductProfile)));
            }
            return saleTypes;
        }

        public EnterSalesFormType DefaultNewFormType
        {
            get
            {
                // Outside Create mode the default is always Invoice.
                if (EntInfo.Mode == EditMode.Create)
                {
                    if (EntInfo.Parameters != null)
                    {
                        if(((object[])EntInfo.Parameters).Any())
                        {
                            // A form type in parameter 0 is used directly; a Timebilling layout
                            // there forces Invoice, and any other layout falls through to the
                            // session value.
                            if (((object[])EntInfo.Parameters)[0] is EnterSalesFormType)
                            {
                                return (EnterSalesFormType)((object[])EntInfo.Parameters)[0];
                            }
                            if (((object[])EntInfo.Parameters)[0] is LayoutType)
                            {
                                if ((LayoutType) ((object[]) EntInfo.Parameters)[0] == LayoutType.Timebilling)
                                {
                                    return EnterSalesFormType.Invoice;
                                }
                            }
                        }
                    }
                    // The sale type is stored in the session as an int and cast back, with Invoice
                    // as the fallback when nothing is stored.
                    return (EnterSalesFormType)SessionStore.GetInt(StoreKeys.SaleType, (int)EnterSalesFormType.Invoice);
                }
                return EnterSalesFormType.Invoice;
            }
        }
    }
}
