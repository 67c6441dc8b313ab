/*
 * Extension methods on UI presenters and base controllers that open the screen for a stored
 * business event or a schedule template, plus thin lookups through services created from the
 * controller's context. The main path is ShowUIViewBusinessEvent. It loads a summary by id through
 * the presentation service and stops with a message if the summary is missing or was created on a
 * purge screen. It then resolves a WindowID from the creating screen, the primary line type and
 * the mapped UI domain type, converts that WindowID to a UIViewType and opens it as modal or
 * modeless. BusinessEventMethodFactory is shared static state that every BusinessEventMethod call
 * reads.
 */
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.OrderQuote;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Sales;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Facades.InventoryItems.Events;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace VALNEVIK.Huxley.UI.Controllers.Utils.BusinessEvents
{
    public static class BusinessEventsExtensionMethods
    {
        /// <summary>
        /// Label for the extra button on the bank-feed matching alert; that button's callback
        /// launches a browser at _newEssentialWebUrl.
        /// </summary>
        private const String _openNewEssentialWebBrowser = "web browser";
        private const String _newEssentialWebUrl = "https://app.valnevik.com/";

        #region public methods

        /// <summary>
        /// Static and assignable within the assembly, so replacing it changes what every later
        /// BusinessEventMethod call returns across the app domain. The default lambda builds a new
        /// instance for each call.
        /// </summary>
        internal static Func<IUIViewPresenter, IBusinessEventMethod> BusinessEventMethodFactory = presenter => new BusinessEventMethod(presenter);

        /// <summary>
        /// Nothing is cached: with the default factory, each call wraps the given presenter in a
        /// fresh object.
        /// </summary>
        public static IBusinessEventMethod BusinessEventMethod(this IUIViewPresenter view)
        {
            return BusinessEventMethodFactory(view);
        }

        public static void ShowUIViewBusinessEvent(this IUIViewPresenter view, IUIContext context, Int32 businessEventId)
        {
            // Passes a null refresh method and opens the view modeless and editable with no extra
            // parameters. The returned object is discarded.
            ShowUIViewBusinessEvent(view, context, businessEventId, null, false, false, null);
		}

		/// <summary>
		/// A true result means a message box has already been shown and the caller should not try
		/// to open the event.
		/// </summary>
		public static Boolean NotifyBusinessEventDoesNotExistOrPurged(this IUIViewPresenter view, IUIContext context, Int32 businessEventId)
		{
			return NotifyBusinessEventDoesNotExistOrPurged(GetBaseBusinessEventSummaryById(context, businessEventId));
		}

		private static IBaseBusinessEventSummary GetBaseBusinessEventSummaryById(IUIContext context, Int32 businessEventId)
		{
			// Throws ArgumentNullException before any service is created from the context.
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// Callers treat a null summary as an event that no longer exists.
			return context.CreateService<IPresentationService>(false).GetBaseBusinessEventSummaryById(businessEventId);
		}

		/// <summary>
		/// The null check runs first, then the purge check. A summary with no CreatedByScreen
		/// counts as displayable and returns false.
		/// </summary>
		private static Boolean NotifyBusinessEventDoesNotExistOrPurged(IBaseBusinessEventSummary businessEventSummary)
		{
			if (businessEventSummary == null)
			{
				MessageBoxAlert.Show(MessageBoxAlertType.OK, "The selected transaction is no longer available.");
				return true;
			}

			if (businessEventSummary.CreatedByScreen.HasValue)
			{
				// The stored Int32 is cast straight to WindowID; a value that names none of the
				// purge screens simply fails the purge test.
				WindowID screenId = (WindowID)businessEventSummary.CreatedByScreen.Value;
				if (IsPurgeTransaction(screenId))
				{
					MessageBoxAlert.Show(MessageBoxAlertType.OK, "This transaction cannot be displayed because its details have been purged.");
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Exactly seven screen IDs count as purge screens here.
		/// ManageTransferAccountTransactionPurge is not among them, so such events pass this check
		/// and later open as InformationDialog.
		/// </summary>
		public static Boolean IsPurgeTransaction(this WindowID screenId)
		{
			return screenId == WindowID.SaleInvoicePurge
				|| screenId == WindowID.PurchaseBillPurge
				|| screenId == WindowID.PurchaseBillFromReceiveItemsPurge
				|| screenId == WindowID.PurchaseBillFromReceiveServicesPurge
				|| screenId == WindowID.PurchaseBillFromOrderItemsPurge
				|| screenId == WindowID.ApplyReceiveMoneyPurge
				|| screenId == WindowID.ApplySpendMoneyPurge;
		}

		/// <summary>
		/// Used only for events created on UnsettledTransactionInbox; a true result makes the
		/// caller return null without any message.
		/// </summary>
		private static Boolean BankDepositOriginalEventIsNull(IUIContext context, Int32 businessEventId)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			return context.CreateService<IPresentationService>(false).BankDepositOriginalEventIsNull(businessEventId);
		}

		/// <summary>
		/// Returns the dialog's result only when showModal is true. Every other path returns null:
		/// no active company file, a missing or purged event, a skipped deposit, the bank-feed
		/// alert, an unmapped screen, or a modeless open.
		/// </summary>
		public static Object ShowUIViewBusinessEvent(this IUIViewPresenter view, IUIContext context, Int32 businessEventId,
													BeginNotificationRefreshMethod refreshMethod,
													Boolean showModal = false,
													Boolean readOnly = false,
													Object[] parameters = null)
		{
            // Without an active company file the method does nothing and never touches the
            // context.
            if (view.ActiveCompanyFile != null)
            {
				IBaseBusinessEventSummary businessEventSummary = GetBaseBusinessEventSummaryById(context, businessEventId);
				if (NotifyBusinessEventDoesNotExistOrPurged(businessEventSummary))
				{
					return null;
				}
				if (businessEventSummary != null)
				{
					if (businessEventSummary.CreatedByScreen.HasValue)
					{
						// Only events created on the inbox screen need this second service call,
						// which checks whether the deposit's original event exists.
						if (businessEventSummary.CreatedByScreen.Value == (Int32)WindowID.UnsettledTransactionInbox)
						{
							if (BankDepositOriginalEventIsNull(context, businessEventId))
							{
								return null;
							}
						}
					}
				}

				// This UI type drives both the fallback screen chain and the choice between refund
				// and return views in the switch.
				Type businessDomainType = UIViewBusinessEventUiTypeMapping.GetType(businessEventSummary.BusinessDomainType);
				// Defaults to the summary's own Id. readOnly selects EditMode.ReadOnly, otherwise
				// UpdateExisting. The receive-item purchase order case replaces it in the switch.
				EntityInfo entityInfo = new EntityInfo(businessDomainType, businessEventSummary.Id, readOnly ? EditMode.ReadOnly : EditMode.UpdateExisting, parameters);

				// Stays Unknown when the summary records no creating screen, which triggers the
				// domain-type fallback unless a primary line type overrides it.
				WindowID screenId = WindowID.Unknown;
				if (businessEventSummary.CreatedByScreen.HasValue)
				{
					screenId = (WindowID)businessEventSummary.CreatedByScreen.Value;
				}

				#region ED

				// This test uses the creating screen before the primary-line overrides run, so
				// such events always end here with the alert. The button callback disposes the
				// BrowserUtility through using.
				if (screenId == WindowID.MatchBankFeedTransactions)
				{
					MessageBoxAlert.Show(MessageBoxAlertType.OK, Languages.MatchBankFeedTransactions_OpenWindowErrror, null, MessageBoxAlertButtons.OK, null,
						Languages.MessageBoxAlert_Close, null, _openNewEssentialWebBrowser, 480, 15,
						() =>
						{
							using (BrowserUtility browserUtility = new BrowserUtility())
							{
								browserUtility.LaunchWebBrowser(_newEssentialWebUrl);
							}
						});
					return null;
				}
				#endregion

				// These checks are not chained with else, but PrimaryLineType holds one value, so
				// at most one matches. A match overrides the creating screen. For example, an
				// event created on EnterSales whose primary line is SaleInvoice opens as
				// UnsettledSaleInvoice.
				if (businessEventSummary.PrimaryLineType == PrimaryBusinessEventLineTypes.SaleInvoice)
				{
					screenId = WindowID.UnsettledSaleInvoice;
				}
				if (businessEventSummary.PrimaryLineType == PrimaryBusinessEventLineTypes.PurchaseBill)
				{
					screenId = WindowID.UnsettledPurchaseBill;
				}
				if (businessEventSummary.PrimaryLineType == PrimaryBusinessEventLineTypes.BankDeposit)
				{
					screenId = WindowID.UnsettledTransactionInbox;
				}
				if (businessEventSummary.PrimaryLineType == PrimaryBusinessEventLineTypes.SubscriptionFee)
				{
					screenId = WindowID.ActiveServiceSubscriptions;
				}
				if (businessEventSummary.PrimaryLineType == PrimaryBusinessEventLineTypes.ManageTransferAccountTransaction)
				{
					screenId = WindowID.ManageTransferAccountTransaction;
				}
				if (businessEventSummary.PrimaryLineType == PrimaryBusinessEventLineTypes.ManageTransferAccountTransactionPurge)
				{
					screenId = WindowID.ManageTransferAccountTransactionPurge;
				}

				// Falls back to the domain type only when no screen was resolved, with mnuZero
				// treated like Unknown. A domain type not listed here leaves the screen unresolved
				// and lands in the switch's default branch.
				if (screenId == WindowID.Unknown || screenId == WindowID.mnuZero)
				{
					if (businessDomainType == typeof(UICashPaymentEvent))
					{
						screenId = WindowID.SpendMoney;
					}
					else if (businessDomainType == typeof(UICashReceiptEvent))
					{
						screenId = WindowID.ReceiveMoney;
					}
					else if (businessDomainType == typeof(UISaleEvent))
					{
						screenId = WindowID.EnterSales;
					}
					else if (businessDomainType == typeof(UIGeneralAccountingEvent))
					{
						screenId = WindowID.RecordJournal;
					}
					else if (businessDomainType == typeof(UIPayRefundEvent))
					{
						// Pay-refund and settle-sale-return events share this screen; the switch
						// later tells them apart by domain type.
						screenId = WindowID.ApplyReceiveMoney;
					}
					else if (businessDomainType == typeof(UISettleSaleReturnEvent))
					{
						screenId = WindowID.ApplyReceiveMoney;
					}
					else if (businessDomainType == typeof(UISettlePurchaseReturnEvent))
					{
						// Settle-purchase-return and receive-refund events share ApplySpendMoney,
						// split again in the switch.
						screenId = WindowID.ApplySpendMoney;
					}
					else if (businessDomainType == typeof(UIReceiveRefundEvent))
					{
						screenId = WindowID.ApplySpendMoney;
					}
					else if (businessDomainType == typeof(UIReceivePaymentEvent))
					{
						screenId = WindowID.ReceivePayment;
					}
					else if (businessDomainType == typeof(UIPayBillEvent))
					{
						screenId = WindowID.PayBill;
					}
					else if (businessDomainType == typeof(UIPurchaseEvent))
					{
						screenId = WindowID.EnterPurchases;
					}
					else if (businessDomainType == typeof(UIPurchaseOrder) && businessEventSummary.BusinessDomainType == typeof(IReceiveItemEvent))
					{
						screenId = WindowID.EnterPurchases;
					}
					else if (businessDomainType == typeof(UIPurchaseOrder))
					{
						screenId = WindowID.EnterPurchases;
					}
					else if (businessDomainType == typeof(UIEmployeePaymentEvent))
					{
						screenId = WindowID.PayEmployees;
					}
					else if (businessDomainType == typeof(UIInventoryAdjustmentEvent))
					{
						screenId = WindowID.InventoryAdjustment;
					}
					else if (businessDomainType == typeof(UIBuildItem))
					{
						screenId = WindowID.BuildFinishedGoods;
					}
					else if (businessDomainType == typeof(UITransferMoney))
					{
						screenId = WindowID.TransferMoney;
					}
				}

				// NONE can survive only into the default branch, which returns before any view
				// opens.
				UIViewType uiViewType = UIViewType.NONE;
				switch (screenId)
				{
					case WindowID.EnterSales:
						uiViewType = UIViewType.SaleInvoice;
						break;
					case WindowID.EnterPurchases:
						// For receive-item events shown as a purchase order, the entity id comes
						// from the first element of OtherInfo instead of the summary Id. OtherInfo
						// must be a non-empty Object[], or the cast or index throws.
						if (businessDomainType == typeof(UIPurchaseOrder) && businessEventSummary.BusinessDomainType == typeof(IReceiveItemEvent))
						{
							entityInfo = new EntityInfo(businessDomainType, ((Object[])businessEventSummary.OtherInfo)[0], readOnly ? EditMode.ReadOnly : EditMode.UpdateExisting, parameters);
						}
						uiViewType = UIViewType.PurchaseBill;
						break;
					case WindowID.UnsettledTransactionInbox:
						uiViewType = UIViewType.BankDeposit;
						break;
					case WindowID.ActiveServiceSubscriptions:
						uiViewType = UIViewType.ActiveServiceSubscriptions;
						break;
					case WindowID.TransferMoney:
						uiViewType = UIViewType.TransferMoney;
						break;
					case WindowID.RecordJournal:
						uiViewType = UIViewType.JournalTransaction;
						break;
					case WindowID.SpendMoney:
						uiViewType = UIViewType.SpendMoney;
						break;
					case WindowID.ReceiveMoney:
						uiViewType = UIViewType.ReceiveMoney;
						break;
					case WindowID.ApplyReceiveMoney:
						// A UIPayRefundEvent opens RefundToCustomer. A UISettleSaleReturnEvent, or
						// any other type created on this screen, opens ApplySaleReturn.
						uiViewType = businessDomainType == typeof(UIPayRefundEvent) ? UIViewType.RefundToCustomer : UIViewType.ApplySaleReturn;
						break;
					case WindowID.ApplySpendMoney:
						// A UIReceiveRefundEvent opens RefundFromSupplier; every other type that
						// reaches here opens ApplyPurchaseReturn.
						uiViewType = businessDomainType == typeof(UIReceiveRefundEvent) ? UIViewType.RefundFromSupplier : UIViewType.ApplyPurchaseReturn;
						break;
					case WindowID.ReceivePayment:
						uiViewType = UIViewType.ReceivePayment;
						break;
					case WindowID.PayBill:
						uiViewType = UIViewType.PayBill;
						break;
					case WindowID.PayEmployees:
						uiViewType = UIViewType.PayEmployees;
						break;
					case WindowID.UnsettledSaleInvoice:
						uiViewType = UIViewType.UnsettledSaleInvoice;
						break;
					case WindowID.UnsettledPurchaseBill:
						uiViewType = UIViewType.UnsettledPurchaseBill;
						break;
					case WindowID.InventoryAdjustment:
						uiViewType = UIViewType.InventoryAdjustment;
						break;
					case WindowID.BuildFinishedGoods:
						uiViewType = UIViewType.BuildAssemblies;
						break;
					case WindowID.ManageTransferAccountTransaction:
						uiViewType = UIViewType.ManageTransferAccountTransaction;
						break;
					case WindowID.ManageTransferAccountTransactionPurge:
						// Purged transfer transactions open an information dialog rather than an
						// editor.
						uiViewType = UIViewType.InformationDialog;
						break;
					// An unmapped screen shows a message and stops the method, so no view opens
					// with UIViewType.NONE.
					default:
						MessageBox.Show(String.Format("Need to add handle for windowID: {0}, this screen might still need to be implemented.", screenId));
						return null;
				}
				// Only the modal path returns the dialog's result; the modeless path falls through
				// to return null.
				if (showModal)
				{
					return view.ShowUIViewDialog(uiViewType, entityInfo, null, refreshMethod);
				}
                   
				view.ShowUIView(uiViewType, entityInfo, refreshMethod);		
            }
            return null;
        }

        /// <summary>
        /// Same as the overload below with no refresh callback.
        /// </summary>
        public static void ShowUIViewForTemplate(this IUIViewPresenter presenter, IScheduleList row)
        {
            ShowUIViewForTemplate(presenter, row, null);
        }

        public static void ShowUIViewForTemplate(this IUIViewPresenter presenter, IScheduleList row, BeginNotificationRefreshMethod refreshMethod)
        {
            // A null row is ignored silently, with no view and no error.
            if (row == null) { return; }
            // Each template opens a new entity in AddNew mode with a null type and id. The row
            // travels in the parameters array. Sales and purchase templates put their form type
            // first, as {formType, row, action}, while money and journal templates pass {row,
            // action}, so receiving views must read the matching layout. An unlisted template type
            // throws ArgumentException.
            switch (row.TemplateType)
            {
                case TemplateType.SpendMoneyAccountTransaction:
                    presenter.ShowUIView(UIViewType.SpendMoney, new EntityInfo(null, null, EditMode.AddNew, new object[] { row, SpendMoneyActionParameter.TemplateScheduleEvent }), refreshMethod);
                    break;
                case TemplateType.ReceiveMoneyAccountTransaction:
                    presenter.ShowUIView(UIViewType.ReceiveMoney, new EntityInfo(null, null, EditMode.AddNew, new object[] { row, ReceiveMoneyActionParameter.TemplateScheduleEvent }), refreshMethod);
                    break;
                case TemplateType.JournalTransactionTransaction:
                    presenter.ShowUIView(UIViewType.JournalTransaction, new EntityInfo(null, null, EditMode.AddNew, new object[] { row, RecordJournalActionParameter.TemplateScheduleEvent }), refreshMethod);
                    break;
                case TemplateType.TransferMoneyTransaction:
                    presenter.ShowUIView(UIViewType.TransferMoney, new EntityInfo(null, null, EditMode.AddNew, new object[] { row, TransferMoneyActionParameter.TemplateScheduleEvent }), refreshMethod);
                    break;
                case TemplateType.SaleInvoiceSubTransaction:
                    presenter.ShowUIView(UIViewType.SaleInvoice, new EntityInfo(null, null, EditMode.AddNew, new object[] { EnterSalesFormType.SaleInvoice, row, SaleInvoiceActionParameter.TemplateScheduleEvent }), refreshMethod);
                    break;
                case TemplateType.SaleOrderSubTransaction:
                    presenter.ShowUIView(UIViewType.SaleInvoice, new EntityInfo(null, null, EditMode.AddNew, new object[] { EnterSalesFormType.SaleOrder, row, SaleOrderActionParameter.TemplateScheduleEvent }), refreshMethod);
                    break;
                case TemplateType.SaleQuoteSubTransaction:
                    presenter.ShowUIView(UIViewType.SaleInvoice, new EntityInfo(null, null, EditMode.AddNew, new object[] { EnterSalesFormType.SaleQuote, row, SaleQuoteActionParameter.TemplateScheduleEvent }), refreshMethod);
                    break;
                case TemplateType.PurchaseBillSubTransaction:
                    presenter.ShowUIView(UIViewType.PurchaseBill, new EntityInfo(null, null, EditMode.AddNew, new object[] { EnterPurchasesFormType.PurchaseBill, row, PurchaseBillActionParameter.TemplateScheduleEvent }), refreshMethod);
                    break;
                case TemplateType.PurchaseOrderSubTransaction:
                    presenter.ShowUIView(UIViewType.PurchaseBill, new EntityInfo(null, null, EditMode.AddNew, new object[] { EnterPurchasesFormType.PurchaseOrder, row, PurchaseOrderActionParameter.TemplateScheduleEvent }), refreshMethod);
                    break;
                case TemplateType.PurchaseQuoteSubTransaction:
                    presenter.ShowUIView(UIViewType.PurchaseBill, new EntityInfo(null, null, EditMode.AddNew, new object[] { EnterPurchasesFormType.PurchaseQuote, row, PurchaseQuoteActionParameter.TemplateScheduleEvent }), refreshMethod);
                    break;
                default:
                    throw new ArgumentException("Unknown Template Type.");
            }
        }

        /// <summary>
        /// A null bound widens to DateTime.MinValue or MaxValue, so passing null for both dates
        /// searches without any date limit. sourceJournals may be empty when no journals are
        /// passed.
        /// </summary>
        public static Boolean BusinessEventJournalExist(this BaseController controller, Int32 businessEventId, DateTime? dateFrom, DateTime? dateTo, Int32? accountId, params SourceJournalType[] sourceJournals)
        {
            IPresentationService presentationService = controller.Context.CreateService<IPresentationService>(false); ;
            DateTime from = dateFrom.HasValue ? dateFrom.Value : DateTime.MinValue;
            DateTime to = dateTo.HasValue ? dateTo.Value : DateTime.MaxValue;
            return presentationService.BusinessEventJournalExist(businessEventId, from, to, accountId, sourceJournals);
        }

        /// <summary>
        /// Delegates to the presentation service using the business event id, with no local logic.
        /// </summary>
        public static Boolean IsBusinessEventReconciled(this BaseController controller, Int32 businessEventId)
        {
            IPresentationService presentationService = controller.Context.CreateService<IPresentationService>(false);
            return presentationService.JournalTransactionHasReconciledLineItemByBusinessEventId(businessEventId);
        }
        /// <summary>
        /// Gets the BusinessEventApprovedReconciledStatus for the given businessEventId type.
        /// </summary>
        public static BusinessEventApprovedReconciledStatus GetBusinessEventApprovedReconciledStatus(this BaseController controller, Int32 businessEventId)
        {
            // A new presentation service is created from the controller's context on each call,
            // and its answer is returned unchanged.
            IPresentationService presentationService = controller.Context.CreateService<IPresentationService>(false);
            return presentationService.GetBusinessEventApprovedReconciledStatus(businessEventId);
        }

        public static ISaleEvent GetSaleEventByID(this BaseController controller, Int32 id)
        {
            ISaleEventService svc = controller.Context.CreateService<ISaleEventService>(false); //Get the read-only Sale Invoice Service.
            ISaleEvent invoice = svc.GetItemById(id); // Get the invoice as a read-only business object.
            return invoice;
        }

        /// <summary>
        /// Same pattern as the sale event lookup, using the sale order service; the result is
        /// passed back without checks.
        /// </summary>
        public static ISaleOrder GetSaleOrderByID(this BaseController controller, Int32 id)
        {
            ISaleOrderService svc = controller.Context.CreateService<ISaleOrderService>(false);
            ISaleOrder invoice = svc.GetItemById(id);
            return invoice;
        }

        /// <summary>
        /// Sale quote lookup through its own service, with the result passed back unchanged.
        /// </summary>
        public static ISaleQuote GetSaleQuoteByID(this BaseController controller, Int32 id)
        {
            ISaleQuoteService svc = controller.Context.CreateService<ISaleQuoteService>(false);
            ISaleQuote invoice = svc.GetItemById(id);
            return invoice;
        }
        /// <summary>
        /// The purchase lookups here and below follow the same pattern: create the typed service
        /// from the controller's context, call GetItemById and return the result as is.
        /// </summary>
        public static IPurchaseEvent GetPurchaseEventByID(this BaseController controller, Int32 id)
        {
            IPurchaseEventService svc = controller.Context.CreateService<IPurchaseEventService>(false);
            IPurchaseEvent invoice = svc.GetItemById(id);
            return invoice;
        }

        public static IPurchaseOrder GetPurchaseOrderByID(this BaseController controller, Int32 id)
        {
            IPurchaseOrderService svc = controller.Context.CreateService<IPurchaseOrderService>(false);
            IPurchaseOrder invoice = svc.GetItemById(id);
            return invoice;
        }

        public static IPurchaseQuote GetPurchaseQuoteByID(this BaseController controller, Int32 id)
        {
            IPurchaseQuoteService svc = controller.Context.CreateService<IPurchaseQuoteService>(false);
            IPurchaseQuote invoice = svc.GetItemById(id);
            return invoice;
        }
        #endregion
    }
}
