using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.OrderQuote;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Interfaces.Controller.Cards;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Purchases;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.ToDoList;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;

namespace VALNEVIK.Huxley.UI.Controllers.ToDoList
{
	/// <summary>
	/// Recurring Purchase List User Interface Controller.
	/// </summary>
	/// <seealso cref="BaseControllerBusinessObject{IPresentationService,IScheduleList,UIRecurringScheduleItem}" />
	/// <seealso cref="IPurchasesControllerPrint" />
	public class RecurringPurchasesListController :
		BaseControllerBusinessObject<IPresentationService, IScheduleList, UIRecurringScheduleItem>,
		IPurchasesControllerPrint
	{
		private IScheduleService _scheduleService;
		private ICardService _cardService;
		private IPurchaseEventService _purchaseEventService;
		private IPurchaseOrderService _purchaseOrderService;
		private IPurchaseQuoteService _purchaseQuoteService;
		private object _lastEventSaved;
		private IEventCreatedFromTemplate _lastEventCreated;

		/// <summary>
		/// Gets the context.
		/// </summary>
		/// <value>The context.</value>
		private IToDoListContext Context => (IToDoListContext)base.Context;

		/// <summary>
		///  Initializes a new instance of the <see cref="RecurringPurchasesListController"/> class.
		/// </summary>
		public RecurringPurchasesListController()
		{
			// The list loads on a background worker, so check states are restored in the
			// load-completed handler rather than right after the reset.
			LoadDataOnBackgroundWorker = true;
			OnDataListLoadCompleted += RecurringPurchasesListController_OnDataListLoadCompleted;
			TransactionCheckStates = new Dictionary<int, bool>();
			IsResetData = true;
		}

		/// <summary>
		/// Handle Data load completed event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void RecurringPurchasesListController_OnDataListLoadCompleted(object sender, EventArgs e)
		{
			// Re-applies saved ticks after a background reload; on a full reset the list comes
			// back unticked.
			if (!IsResetData)
				RestoreCheckStates();
		}

		/// <summary>
		/// Gets the object list.
		/// </summary>
		/// <returns>
		/// An IEnumerable of IScheduleList.
		/// </returns>
		protected override IEnumerable<IScheduleList> GetDataObjectList()
		{
			// RecurringPurchases is a GetAll List of all Schedules of Type - Purchases
			var context = Context;
			// With no context the list is empty instead of failing.
			if (context != null)
				return context.GetContainerObject().RecurringPurchases;

			return new List<IScheduleList>();
		}


		/// <summary>
		/// On Reset of data
		/// </summary>
		/// <param name="repopulateOnly">if set to <c>true</c> [repopulate only].</param>
		protected override void OnResetData(bool repopulateOnly)
		{
			// Check states are saved only when this reload is not a full reset; the dictionary is
			// cleared first because SaveCheckStates uses Add, which throws on a duplicate id.
			if (!IsResetData)
			{
				TransactionCheckStates.Clear();
				SaveCheckStates();
			}

			base.OnResetData(repopulateOnly);
		}

		/// <summary>
		/// Gets the schedule service.
		/// </summary>
		/// <value>
		/// The schedule service.
		/// </value>
		private IScheduleService ScheduleService
		{
			get
			{
				if (_scheduleService == null)
					_scheduleService = (Context as IServiceCreator).CreateService<IScheduleService>(false);

				return _scheduleService;
			}
		}

		/// <summary>
		/// Gets the purchase event service.
		/// </summary>
		/// <value>
		/// The purchase event service.
		/// </value>
		private IPurchaseEventService PurchaseEventService
		{
			get
			{
				if (_purchaseEventService == null)
					_purchaseEventService = (Context as IServiceCreator).CreateService<IPurchaseEventService>(false);

				return _purchaseEventService;
			}
		}

		/// <summary>
		/// Gets the purchase order service.
		/// </summary>
		/// <value>
		/// The purchase order service.
		/// </value>
		private IPurchaseOrderService PurchaseOrderService
		{
			get
			{
				if (_purchaseOrderService == null)
					_purchaseOrderService = (Context as IServiceCreator).CreateService<IPurchaseOrderService>(false);

				return _purchaseOrderService;
			}
		}

		/// <summary>
		/// Gets the purchase Quote service.
		/// </summary>
		/// <value>
		/// The purchase Quote service.
		/// </value>
		private IPurchaseQuoteService PurchaseQuoteService
		{
			get
			{
				if (_purchaseQuoteService == null)
					_purchaseQuoteService = (Context as IServiceCreator).CreateService<IPurchaseQuoteService>(false);

				return _purchaseQuoteService;
			}
		}

		/// <summary>
		/// Gets the card service.
		/// </summary>
		/// <value>The card service.</value>
		public ICardService CardService
		{
			get
			{
				if (_cardService == null)
					_cardService = (Context as IServiceCreator).CreateService<ICardService>(false);

				return _cardService;
			}
		}

		/// <summary>
		/// Gets or sets the transaction check states.
		/// </summary>
		/// <value>The transaction states.</value>
		public Dictionary<int, bool> TransactionCheckStates { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is reset data.
		/// if true, don't restore graph.
		/// </summary>
		/// <value><c>true</c> if this instance is reset data; otherwise, <c>false</c>.</value>
		public bool IsResetData { get; set; }

		/// <summary>
		/// Saves the check states.
		/// </summary>
		public void SaveCheckStates()
		{
			// Only ticked rows are stored, so restoring can set rows to ticked but never unticks a
			// row.
			foreach (UIRecurringScheduleItem t in CheckedTransactions)
				TransactionCheckStates.Add(t.Id, t.Checked);
		}

		/// <summary>
		/// Restores the check states.
		/// </summary>
		public void RestoreCheckStates()
		{
			if (TransactionCheckStates.Count == 0)
				return;

			// Saved ids missing from the reloaded list are skipped, so schedules removed in the
			// meantime are ignored.
			foreach (var transactionStates in TransactionCheckStates)
			{
				var transactionKey = transactionStates.Key;
				var transaction = DataList.FirstOrDefault(x => x.Id == transactionKey);
				if (transaction != null) transaction.Checked = transactionStates.Value;
			}
		}

		#region Public - Checked Transactions

		/// <summary>
		/// Gets the checked transactions.
		/// </summary>
		public IEnumerable<UIRecurringScheduleItem> CheckedTransactions
		{
			get { return DataList.Where(x => x.Checked); }
		}

		/// <summary>
		/// Gets the checked transaction count.
		/// </summary>
		public int CheckedTransactionCount
		{
			get { return CheckedTransactions.Count(); }
		}

		/// <summary>
		/// Records the transactions.
		/// </summary>
		/// <param name="transaction"></param>
		/// <param name="transactionDate"></param>
		/// <returns>
		///   return true if perform successfully; false otherwise.
		/// </returns>
		public bool RecordTransactions(UIRecurringScheduleItem transaction, DateTime transactionDate)
		{
			var result = true;

			var lastEventCreated = PerformScheduleActionAndHandleWarnings(transaction.Id, transactionDate);
			// Setting this clears the cached saved document, so every Saved* property reloads from
			// the new event, or reports defaults when this is null.
			LastEventCreated = lastEventCreated;

			// A null result means the action was declined after warnings or produced nothing; the
			// caller sees false and LastEventCreated is cleared.
			if (lastEventCreated == null)
				result = false;

			return result;
		}

		private IEventCreatedFromTemplate PerformScheduleActionAndHandleWarnings(int scheduleId, DateTime transactionDate)
		{
			IEnumerable<IValidationResult> warnings;

			// The first call reports warnings without committing past them; only after the user
			// confirms is the action repeated without the warnings out parameter, so a declined
			// warning leaves maybeCreated as returned by the first call.
			var maybeCreated = ScheduleService.PerformScheduleAction(scheduleId, transactionDate, out warnings);
			// Materialise the warnings once so the Any check and the event args enumerate the same
			// sequence.
			var validationResults = warnings as IValidationResult[] ?? warnings.ToArray();
			// Only Warning severity asks the user; other severities pass through without a prompt
			// or a second call.
			if (validationResults.Any(x => x.Severity == Severity.Warning))
			{
				var args = new WarningsConfirmationEventArgs(validationResults);
				OnWarningsConfirmationRaised(args);

				if (args.Proceed)
				{
					maybeCreated = ScheduleService.PerformScheduleAction(scheduleId, transactionDate);
				}
			}

			return maybeCreated;
		}

		/// <summary>
		/// Gets or sets the last event created.
		/// </summary>
		/// <value>
		/// The last event created.
		/// </value>
		public IEventCreatedFromTemplate LastEventCreated
		{
			get { return _lastEventCreated; }
			set
			{
				_lastEventCreated = value;
				_lastEventSaved = null;
			}
		}

		/// <summary>
		/// Gets or sets the last event saved.
		/// </summary>
		/// <value>
		/// The last event saved.
		/// </value>
		private object LastEventSaved
		{
			get
			{
				// Loaded lazily and cached until LastEventCreated changes; an action type outside
				// the three templates leaves it null, so the Saved* getters fall back to 0, "",
				// Service or Bill.
				if (_lastEventSaved == null && LastEventCreated != null)
				{
					switch (LastEventCreated.ActionType)
					{
						case ActionTemplateType.PurchaseBillTemplate:
							_lastEventSaved = PurchaseEventService.GetItemById(SavedId);

							break;
						case ActionTemplateType.PurchaseOrderTemplate:
							_lastEventSaved = PurchaseOrderService.GetItemById(SavedId);

							break;
						case ActionTemplateType.PurchaseQuoteTemplate:
							_lastEventSaved = PurchaseQuoteService.GetItemById(SavedId);
							break;
					}
				}

				return _lastEventSaved;
			}
		}

		/// <summary>
		/// Gets the saved id.
		/// </summary>
		/// <value>
		/// The saved id.
		/// </value>
		public int SavedId
		{
			get
			{
				// 0 stands for no recorded event and is passed on to the service lookups in
				// LastEventSaved.
				if (LastEventCreated == null)
					return 0;

				return LastEventCreated.EventId;
			}
		}

		/// <summary>
		/// Gets the saved uid.
		/// </summary>
		/// <value>The saved uid.</value>
		public Guid SavedUid
		{
			get
			{
				// The cast accepts a null document, but reading UID then throws, so call this only
				// after a successful record whose action type is one of the three templates.
				var savedObj = (IBusinessDocument)LastEventSaved;
				return savedObj.UID ?? Guid.Empty;
			}
		}

		/// <summary>
		/// Gets the saved card id.
		/// </summary>
		/// <value>
		/// The saved card id.
		/// </value>
		public int SavedCardId
		{
			get
			{
				if (LastEventSaved is IPurchaseEvent)
				{
					return (LastEventSaved as IPurchaseEvent).CardId ?? 0;
				}
				if (LastEventSaved is IPurchaseOrder)
				{
					return (LastEventSaved as IPurchaseOrder).CardId ?? 0;
				}
				if (LastEventSaved is IPurchaseQuote)
				{
					return (LastEventSaved as IPurchaseQuote).CardId ?? 0;
				}
				return 0;
			}
		}

		/// <summary>
		/// Gets the last saved Event id.
		/// </summary>
		/// <value>The last saved Event id.</value>
		public string SavedEventId
		{
			get
			{
				if (LastEventSaved is IPurchaseEvent)
				{
					return (LastEventSaved as IPurchaseEvent).EventId;
				}
				if (LastEventSaved is IPurchaseOrder)
				{
					return (LastEventSaved as IPurchaseOrder).EventId;
				}
				if (LastEventSaved is IPurchaseQuote)
				{
					return (LastEventSaved as IPurchaseQuote).EventId;
				}

				return "";
			}
		}

		/// <summary>
		/// Gets the saved layout type.
		/// </summary>
		/// <value>
		/// The saved layout type.
		/// </value>
		public LayoutType SavedLayoutType
		{
			get
			{
				if (LastEventSaved is IPurchaseEvent)
				{
					return GetLayoutType(LastEventSaved as IPurchaseEvent);
				}
				if (LastEventSaved is IPurchaseOrder)
				{
					return GetLayoutType(LastEventSaved as IPurchaseOrder);
				}
				if (LastEventSaved is IPurchaseQuote)
				{
					return GetLayoutType(LastEventSaved as IPurchaseQuote);
				}
				return LayoutType.Service;
			}
		}

		/// <summary>
		/// Gets the form purchase status.
		/// </summary>
		/// <value>The form payable status code.</value>
		public FormPurchaseStatus FormPurchaseStatus
		{
			get
			{
				if (LastEventCreated != null)
				{
					switch (LastEventCreated.ActionType)
					{
						case ActionTemplateType.PurchaseBillTemplate:
							return FormPurchaseStatus.Bill;
						case ActionTemplateType.PurchaseOrderTemplate:
							return FormPurchaseStatus.Order;
						case ActionTemplateType.PurchaseQuoteTemplate:
							return FormPurchaseStatus.Quote;
					}
				}

				// Bill is the default both before anything is recorded and for action types
				// outside the three templates.
				return FormPurchaseStatus.Bill;
			}
		}

		/// <summary>
		/// The Form Name from the Supplier's Card.
		/// </summary>
		public string SupplierFormName
		{
			get
			{
				var supplier = CardService.GetItemById(SavedCardId) as ISupplier;
				// The supplier's printed form is offered only when its purchase layout matches the
				// saved document's layout, so a supplier set for Item layout gets null for a
				// Service document.
				if (supplier == null || supplier.BuyingDetails.PurchaseLayout.ToLayoutType() != SavedLayoutType)
					return null;

				return supplier.BuyingDetails.PrintedForm;
			}
		}

		/// <summary>
		/// Sets the document action.
		/// </summary>
		/// <param name="documentAction">The document action.</param>
		/// <param name="purchaseId">The purchase id.</param>
		public void SetDocumentAction(DocumentAction documentAction, int purchaseId)
		{
			// Does nothing until an event has been recorded; the action type of the last created
			// event picks which service gets the update.
			if (LastEventCreated != null)
			{
				switch (LastEventCreated.ActionType)
				{
					case ActionTemplateType.PurchaseBillTemplate:
						PurchaseEventService.UpdateDocumentAction(new[] { purchaseId }, documentAction);
						break;
					case ActionTemplateType.PurchaseOrderTemplate:
						PurchaseOrderService.UpdateDocumentAction(new[] { purchaseId }, documentAction);
						break;
					case ActionTemplateType.PurchaseQuoteTemplate:
						PurchaseQuoteService.UpdateDocumentAction(new[] { purchaseId }, documentAction);
						break;
				}
			}
		}

		/// <summary>
		/// Gets the type of the layout.
		/// </summary>
		/// <param name="ipurchase">The ipurchase.</param>
		/// <returns></returns>
		private static LayoutType GetLayoutType(IPurchaseEvent ipurchase)
		{
			// A stored Layout property wins over the lines; a value that does not convert falls
			// back to 0 through ToIntOrDefault.
			if (ipurchase.Properties.ContainsKey("Layout"))
				return (LayoutType)ipurchase.Properties["Layout"].ToIntOrDefault(0);

			// otherwise it's determined by the first line type (excluding heading lines)
			foreach (var line in ipurchase.Lines)
			{
				if (line is IPurchaseEventItemLine) { return LayoutType.Item; }
				if (line is IPurchaseEventMiscellaneousLine) { return LayoutType.Miscellaneous; }
				if (line is IPurchaseEventProfessionalLine) { return LayoutType.Professional; }
				if (line is IPurchaseEventLine) { return LayoutType.Service; }
			}

			return LayoutType.Service;
		}

		/// <summary>
		/// Gets the type of the layout.
		/// </summary>
		/// <param name="ipurchase">The ipurchase.</param>
		/// <returns></returns>
		private static LayoutType GetLayoutType(IPurchaseOrder ipurchase)
		{
			if (ipurchase.Properties.ContainsKey("Layout"))
				return (LayoutType)ipurchase.Properties["Layout"].ToIntOrDefault(0);

			// otherwise it's determined by the first line type (excluding heading lines)
			foreach (var line in ipurchase.Lines)
			{
				if (line is IPurchaseOrderItemLine) { return LayoutType.Item; }
				if (line is IPurchaseOrderMiscellaneousLine) { return LayoutType.Miscellaneous; }
				if (line is IPurchaseOrderProfessionalLine) { return LayoutType.Professional; }
				if (line is IPurchaseOrderLine) { return LayoutType.Service; }
			}

			return LayoutType.Service;
		}

		/// <summary>
		/// Gets the type of the layout.
		/// </summary>
		/// <param name="ipurchase">The ipurchase.</param>
		/// <returns></returns>
		private static LayoutType GetLayoutType(IPurchaseQuote ipurchase)
		{
			if (ipurchase.Properties.ContainsKey("Layout"))
				return (LayoutType)ipurchase.Properties["Layout"].ToIntOrDefault(0);

			// otherwise it's determined by the first line type (excluding heading lines)
			foreach (var line in ipurchase.Lines)
			{
				if (line is IPurchaseQuoteItemLine) { return LayoutType.Item; }
				if (line is IPurchaseQuoteMiscellaneousLine) { return LayoutType.Miscellaneous; }
				if (line is IPurchaseQuoteProfessionalLine) { return LayoutType.Professional; }
				if (line is IPurchaseQuoteLine) { return LayoutType.Service; }
			}

			return LayoutType.Service;
		}
		public UISupplier GetSupplier(int cardId)
		{
			try
			{
				// Any lookup or cast failure is turned into null, so callers cannot tell a missing
				// card from an error.
				var card = (ICard)CardService.GetItemById(cardId);
				// Cards of other types also return null, even when they exist.
				if (card != null && card.Type == CardType.Supplier)
				{
					var uiSupplier = ConstructUIModel<ISupplier, UISupplier>(card as ISupplier);
					SetupUIModel(uiSupplier);

					return uiSupplier;
				}
				else
					return null;
			}
			catch (Exception)
			{
				return null;
			}
		}
		#endregion
		private void OnWarningsConfirmationRaised(WarningsConfirmationEventArgs warningsEventArgs)
		{
			InvokeOnSaveWarningsHandler(warningsEventArgs);
		}

	}

}
