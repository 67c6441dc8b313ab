/*
 * Controller for entering purchase quotes, built on the shared purchases-entry base and fed by a
 * purchase quote container that Context holds. OnAfterInitializedController reads the entity
 * parameters to choose normal, recurring or template-edit mode. GetDataObject or GetNewItem then
 * fetches the quote, and OnAfterDataRecordCreated or OnAfterDataRecordLoaded fills in supplier,
 * freight line, tax and event-id state. SetLayoutType and the Add*Line methods rebuild and insert
 * lines on DataRecord. On save, SetContainerWithObjectsToProcess hands the quote, mode and action
 * id back to the container, and SaveChangesOnAfterSaveSuccess records last-used values for the
 * next new quote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Currency;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
	public class EnterPurchasesQuoteController :
		EnterPurchasesControllerBase
		<IIntPurchaseQuoteService, IPurchaseQuote, UIPurchaseQuoteList, UIPurchaseQuote, IPurchaseQuoteTemplateService,
			IPurchaseQuoteTemplate>
	{
		/// <summary>
		/// Schedule action id; set only in EditTemplate mode and passed to the container on save,
		/// otherwise it stays 0.
		/// </summary>
		private int _actionId;
		/// <summary>
		/// Load action picked out of the entity parameters when a new record is created, and
		/// exposed through PurchasesLoadAction.
		/// </summary>
		private PurchasesLoadActionParameter _purchasesLoadAction;
		/// <summary>
		/// Set by SetLayoutType when the layout crosses into or out of Misc, so the next event id
		/// is re-read from the other numbering sequence; cleared again in the same call.
		/// </summary>
		private bool _overrideRegenNextEventId;
		/// <summary>
		/// Cache for IsHybridLayout: computed from the lines on first read and not reset anywhere
		/// in this class.
		/// </summary>
		private bool? _isHybridLayout;

		/// <summary>
		/// Event id shown for the quote: the container's next id for a new quote, or the quote's
		/// own EventId once loaded; filled lazily by EventIdRead if still null.
		/// </summary>
		private string _lastEventIdRead;

		/// <summary>
		/// The default constructor supplies a MessageBoxAlert as the alert implementation.
		/// </summary>
		public EnterPurchasesQuoteController() : this(new MessageBoxAlert())
		{
		}

		public EnterPurchasesQuoteController(IMessageBoxAlert messageBoxAlert) : base(messageBoxAlert)
		{
		}

		/// <summary>
		/// Direct cast, so a container of another type raises InvalidCastException here.
		/// </summary>
		private IPurchaseQuoteContainer Container =>
			(IPurchaseQuoteContainer)Context.GetContainerObject();

		//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		// UI DATA ACCESS
		//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		public override IPurchaseQuote GetDataObject()
		{
			IPurchaseQuoteContainer result;

			if (IsInEditTemplateMode)
			{
				// In template mode, parameter slot 1 holds the schedule list (checked in
				// OnAfterInitializedController); id 0 plus the schedule's action id fetches the
				// template-backed container.
				var scheduleList = (IScheduleList) ((object[]) EntInfo.Parameters)[1];
				result = Context.GetPurchaseQuoteContainerById(0, IsInEditTemplateMode, scheduleList.ActionId);
			}
			else
			{
				result = Context.GetPurchaseQuoteContainerById((int) EntInfo.Id, false, 0);
			}

			// A missing container and a container without a quote both end in ObjectsNotFound.
			if (result?.PurchaseQuote == null)
			{
				throw new HuxleyUIException(UIExceptionCode.ObjectsNotFound);
			}

			return result.PurchaseQuote;
		}

		private IPurchaseQuoteResetParameters GetResetParameters(int? cardId)
		{
			// Recurring loading and its action id apply only when recurring mode was chosen at
			// initialisation, where RecurringSource is also set; otherwise ActionId is 0.
			return new PurchaseQuoteResetParameters
			{
				CardId = cardId,
				ActionId = LoadRecurringOnGetNewItem ? RecurringSource.ActionId : 0,
				LoadRecurring = LoadRecurringOnGetNewItem
			};
		}

		/// <summary>
		/// The card id comes from slot 0 only when slot 1 is a PurchasesLoadActionParameter; for
		/// example parameters {42, action} give 42, any other shape gives null.
		/// </summary>
		protected int? EntityInfo_GetCardId()
		{
			return EntInfo.GetParameterType(1) == typeof(PurchasesLoadActionParameter) ? EntInfo.GetParameter<int>(0) : (int?)null;
		}

		public override IPurchaseQuote GetNewItem()
		{
			// The current container is reset before a new one is requested with the reset
			// parameters.
			Context.ResetContainer();

			var cardId = EntityInfo_GetCardId();

			var resetParamemeters = GetResetParameters(cardId);

			var container = Context.GetCompositeObjectNewPurchaseQuoteContainer(resetParamemeters);
			if (container?.PurchaseQuote == null)
			{
				throw new HuxleyUIException(UIExceptionCode.ObjectsNotFound);
			}

			return container.PurchaseQuote;
		}

		public override void LoadTemplateAsNewPurchase()
		{
			base.LoadTemplateAsNewPurchase();

			// A template with no date (MinValue or earlier) gets the client's current date
			// instead.
			if (DataRecord.DateOccurred <= DateTime.MinValue)
				DataRecord.DateOccurred = DateUtility.NowForClient();
		}

		//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		// TEMPLATES
		//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

		public override void CopyEventToTemplate(IPurchaseQuote evt, IPurchaseQuoteTemplate template)
		{
			TemplateService.CopyEventToTemplate(evt, template);
		}

		public override IPurchaseQuote CreateEventFromTemplate(IPurchaseQuoteTemplate template)
		{
			return TemplateService.CreateEventFromTemplate(template);
		}

		public override IPurchaseQuoteTemplate CreateTemplateFromEvent(IPurchaseQuote evt)
		{
			return TemplateService.CreateTemplateFromEvent(evt);
		}

		protected override void OnAfterInitializedController()
		{
			base.OnAfterInitializedController();

			// Mode flags are cleared on every initialisation so a mode from an earlier launch does
			// not carry over when the parameters below do not match.
			LoadRecurringOnGetNewItem = false;
			RecurringSource = null;

			IsInEditTemplateMode = false;

			// A special mode needs at least three parameters: slot 1 a schedule list of
			// PurchaseQuote template type and slot 2 an action parameter; any mismatch leaves
			// normal entry.
			if (EntInfo.Parameters == null || EntInfo.Parameters.Count() < 3) return;

			if (!(((object[]) EntInfo.Parameters)[1] is IScheduleList scheduleList)) return;

			var obj = ((object[]) EntInfo.Parameters)[2];

			if (!(obj is PurchaseQuoteActionParameter parameter)) return;

			if (scheduleList.TemplateType != TemplateType.PurchaseQuote) return;

			switch (parameter)
			{
				case PurchaseQuoteActionParameter.Recurring:
					// Mustn't use EditMode.New because this will limit us in the case where
					// an event is loaded using EditMode.Edit before the Working Template
					// Entry functionality is launched.

					RecurringSource = scheduleList;
					// MustExitOnSave also turns off SaveWithReset in
					// SetContainerWithObjectsToProcess.
					IsInRecurringMode = true;
					LoadRecurringOnGetNewItem = true;
					MustExitOnSave = true;
					break;

				case PurchaseQuoteActionParameter.EditTemplate:
					// Mustn't use EditMode.New because this will limit us in the case where
					// an event is loaded using EditMode.Edit before the Working Template
					// Entry functionality is launched.

					_actionId = scheduleList.ActionId;
					EditTemplateSource = scheduleList;
					IsInEditTemplateMode = true;
					MustExitOnSave = true;
					break;
			}
		}

		public override LayoutType GetCurrentLayoutType()
		{
			if (DataRecord != null)
			{
				return DataRecord.EnterPurchasesLayoutType;
			}

			return base.GetCurrentLayoutType();
		}

		public override IDictionary<string, PropertyObject> GetCurrentProperties()
		{
			if (DataRecord != null)
			{
				return DataRecord.BusinessObject.Properties;
			}

			return base.GetCurrentProperties();
		}

		//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		// Working Templates
		//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

		// The Purchases Load Action in use

		public override PurchasesLoadActionParameter PurchasesLoadAction => _purchasesLoadAction;

		protected override void OnAfterDataRecordCreated(UIPurchaseQuote dataRecord)
		{
			// Misc layout uses its own numbering sequence, so the next id is taken from
			// NextMiscEventId rather than NextEventId.
			var currentContainer = (IPurchaseQuoteContainer) Context.GetContainerObject();

			_lastEventIdRead = GetCurrentLayoutType() == LayoutType.Misc
				? currentContainer.NextMiscEventId
				: currentContainer.NextEventId;

			// New quotes start on the date of the last saved new quote, which
			// SaveChangesOnAfterSaveSuccess stores.
			dataRecord.DateOccurred = LastUsedDateOccurred;

			// This is quite grubby - can we come up with a better way of doing this?
			// This was needed to pickup NSF and Set as Template menu items.

			if (EntInfo.Parameters != null)
			{
				// Two-parameter form {int, load action}: the action is kept, and slot 0 is nulled
				// because the action is meant for the selected purchase only.
				if (EntInfo.Parameters.Length == 2 &&
				    EntInfo.Parameters[0] is int &&
				    EntInfo.Parameters[1] is PurchasesLoadActionParameter)
				{
					_purchasesLoadAction = (PurchasesLoadActionParameter) EntInfo.Parameters[1];

					// The current Purchases Load Action will only apply to the selected purchase, and hence we need to clear the EntInfo parameters

					EntInfo.Parameters[0] = null;
				}

				// This is also grubby but needed to prevent issues with inter-corporate buying
				// These should always be at location 4 otherwise it will break

				if (EntInfo.Parameters.Length >= 5 &&
				    EntInfo.Parameters[4] is PurchasesLoadActionParameter)
				{
					_purchasesLoadAction = (PurchasesLoadActionParameter) EntInfo.Parameters[4];
				}
			}

			// The container's supplier is wrapped as a UI model and becomes the selected card.
			if (currentContainer.SelectedSupplier != null)
			{
				var supplier = ConstructUIModel<ISupplier, UISupplier>(currentContainer.SelectedSupplier);
				SetupUIModel(supplier);
				_selectedCard = supplier;
			}

			// In recurring mode the new freight line's tax code is defaulted from the supplier
			// when the record has none.
			if (IsFreightLineRequired())
			{
				var freightLine = ObjectService.GetNewFreightLine();
				dataRecord.MakeFreightLine(freightLine);

				if (IsInRecurringMode)
				{
					CheckAndDefaultFreightTaxCode(SelectedCard, dataRecord);
				}
			}

			// Tax-inclusive is carried over from the last save only outside recurring mode.
			if (!IsInRecurringMode)
			{
				dataRecord.IsTaxInclusive = LastUsedTaxInclusive;
			}
		}

		/// <summary>
		/// Only fills an empty freight tax code; an existing one is never overwritten.
		/// </summary>
		private void CheckAndDefaultFreightTaxCode(UISupplier card, UIPurchaseQuote dataRecord)
		{
			if (dataRecord.FreightTaxCode == null &&
			    card != null &&
			    card.BuyingDetails != null)
			{
				dataRecord.FreightTaxCode = card.BuyingDetails.FreightTaxCode;
			}
		}

		protected override void OnAfterDataRecordLoaded(UIPurchaseQuote dataRecord)
		{
			var currentContainer = Context.GetContainerObject() as IPurchaseQuoteContainer;
			// A loaded quote keeps its own event id rather than the container's next id.
			_lastEventIdRead = currentContainer.PurchaseQuote.EventId;

			if (currentContainer.SelectedSupplier != null)
			{
				var supplier = ConstructUIModel<ISupplier, UISupplier>(currentContainer.SelectedSupplier);
				SetupUIModel(supplier);
				_selectedCard = supplier;
				// The supplier's assigned currency from the container is injected into the
				// selected card.
				SelectedCard.AssignedCurrency.InjectUICurrency(
					ConstructUIModel<ICurrency, UICurrency>(currentContainer.SupplierAssingedCurrency));
			}

			if (IsFreightLineRequired())
			{
				CheckAndDefaultFreightTaxCode(SelectedCard, dataRecord);
			}

			// Supplier tax code is set only when the supplier's buying details ask for it,
			// otherwise cleared.
			if (SelectedCard.BuyingDetails.UseSupplierTaxCode)
			{
				DataRecord.SupplierTaxCode = SelectedCard.BuyingDetails.TaxCode;
			}
			else
			{
				DataRecord.SupplierTaxCode = null;
			}
			// Snapshot of the amount at load time.
			OriginalBalanceDue = dataRecord.Amount.Value;
			DataRecord.IsInEditTemplateMode = IsInEditTemplateMode;

			SetSavedInfo(dataRecord.BusinessObject);

			// Must been done here otherwise when exiting WTE, the lines will
			// NOT reflect the accounts from suppliers.
			ResetDefaultAccountsInLines();
		}

		public override void SetDefaultValuesForCard()
		{
			// Without a card nothing is defaulted.
			if (DataRecord.Card == null)
				return;

			// Memo becomes "Purchase; " followed by the card name.
			DataRecord.DefaultMemo = "Purchase; " + DataRecord.Card.CardName;

			DataRecord.SupplierTaxCode = SelectedCard.BuyingDetails.UseSupplierTaxCode
				? SelectedCard.BuyingDetails.TaxCode
				: null;

			if (IsFreightLineRequired())
			{
				DataRecord.FreightTaxCode = SelectedCard.BuyingDetails.FreightTaxCode;
			}

			// The supplier's purchase comment wins; without one the comment from the last save is
			// used.
			DataRecord.Comment = SelectedCard.BuyingDetails.PurchaseComment != null
				? SelectedCard.BuyingDetails.PurchaseComment.Description
				: LastUsedComment;

			DataRecord.DeliveryStatus = SelectedCard.BuyingDetails.PurchaseDelivery;
			DataRecord.ShippingMethod = SelectedCard.BuyingDetails.ShippingMethod;

			// After the field-by-field copy, DataRecord.CreditTerms is then assigned the
			// supplier's CreditTerms object itself.
			DataRecord.CreditTerms.PaymentType = SelectedCard.BuyingDetails.CreditTerms.PaymentType;
			DataRecord.CreditTerms.NumberOfDaysForBalanceDue =
				SelectedCard.BuyingDetails.CreditTerms.NumberOfDaysForBalanceDue;
			DataRecord.CreditTerms.NumberOfDaysForDiscount =
				SelectedCard.BuyingDetails.CreditTerms.NumberOfDaysForDiscount;
			DataRecord.CreditTerms.ChargeForLatePayment =
				SelectedCard.BuyingDetails.CreditTerms.ChargeForLatePayment;
			DataRecord.CreditTerms.DiscountForEarlyPayment =
				SelectedCard.BuyingDetails.CreditTerms.DiscountForEarlyPayment;

			DataRecord.CreditTerms = SelectedCard.BuyingDetails.CreditTerms;

			DataRecord.SetCardForAddress(DataRecord.Card, true);
		}

		protected override int GetLineCount()
		{
			// Zero when no record is loaded.
			return IsDataRecordLoaded ? DataRecord.Lines.Count() : 0;
		}

		public override void SetLayoutType(LayoutType layoutType, bool copyLines)
		{
			if (DataRecord != null)
			{
				if (DataRecord.EnterPurchasesLayoutType != layoutType)
				{
					// Only a change that crosses the Misc boundary switches numbering sequence.
					if (DataRecord.EnterPurchasesLayoutType == LayoutType.Misc && layoutType != LayoutType.Misc ||
					    DataRecord.EnterPurchasesLayoutType != LayoutType.Misc && layoutType == LayoutType.Misc)
					{
						_overrideRegenNextEventId = true;
					}

					var lines = new List<IUIEnterPurchasesLineBase>();

					// Count is captured first because each pass removes index 0, draining the
					// lines into the list in their original order.
					var count = DataRecord.Lines.Count;

					for (var i = 0; i < count; i++)
					{
						lines.Add(DataRecord.Lines.FirstOrDefault());
						DataRecord.Lines.RemoveAt(0);
					}

					var currentLayout = DataRecord.EnterPurchasesLayoutType;

					DataRecord.EnterPurchasesLayoutType = layoutType;

					// Lines are copied only between the financial layouts (Misc, Professional,
					// Standard); for example Standard to Misc copies them, while Standard to Items
					// discards them.
					if (copyLines && currentLayout != LayoutType.Items && layoutType != LayoutType.Items)
					{
						foreach (var oldLine in lines)
						{
							var newLine = AddNewLine(oldLine.LineType);
							CloneEnterPurchaseDataRecordLineItem(newLine, oldLine);
						}
					}

					// Only new quotes get a fresh event id; saved quotes keep theirs.
					if (EntInfo.Mode == EditMode.New && _overrideRegenNextEventId)
					{
						_lastEventIdRead = layoutType == LayoutType.Misc
							? Container.NextMiscEventId
							: Context.GetContainerObject().NextEventId;
					}

					_overrideRegenNextEventId = false;

					// The freight line is added or removed to match what the new layout requires.
					if (IsFreightLineRequired())
					{
						DataRecord.MakeFreightLine();
						CheckAndDefaultFreightTaxCode(SelectedCard, DataRecord);
					}
					else
					{
						DataRecord.RemoveFreightLine();
					}
				}
				else
				{
					// Same layout but a changed purchase type on a new quote still re-reads the
					// next id, then clears the flag.
					if (EntInfo.Mode == EditMode.New && PurchaseTypeChanged)
					{
						_lastEventIdRead = layoutType == LayoutType.Misc
							? Container.NextMiscEventId
							: Context.GetContainerObject().NextEventId;
						PurchaseTypeChanged = false;
					}
				}
			}
		}

		// We happen to know there is not discount on a quote. Yes this will change in the
		// future if we ever need it to change.
		public override decimal GetPurchaseAmount()
		{
			return DataRecord.Amount.Value;
		}

		public override decimal GetPurchaseBalanceDue()
		{
			return DataRecord.Amount.Value;
		}

		//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		// Taxes
		//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

		public override decimal GetPurchaseTaxTotal()
		{
			return DataRecord.TaxTotal;
		}

		public override IEnumerable<IUIValidationResult> GetValidationResults()
		{
			return DataRecord.FirstValidationResults();
		}

		public override bool IsHybridLayout
		{
			get
			{
				// Hybrid only when the company preference is on and the record has both item and
				// financial lines; the first result is cached.
				if (!Context.CompanyPreferences.UseHybridLayout) return false;

				if (!(DataRecord is IUIEnterPurchases enterPurchases))
				{
					return false;
				}

				if (_isHybridLayout == null)
				{
					var lines = enterPurchases.GetLines();
					// For example one item line plus one financial line gives true; item lines
					// alone give false.
					_isHybridLayout = lines.Any(x => x is UIPurchaseQuoteItemLine) && lines.Any(x => x is UIPurchaseQuoteLine);
				}

				return _isHybridLayout.Value;
			}
		}

		private UIPurchaseQuoteHeaderLine GetNewHeaderLine()
		{
			return ConstructUIModel<IPurchaseQuoteHeaderLine, UIPurchaseQuoteHeaderLine>(
				ObjectService.GetNewHeaderLine());
		}

		private UIPurchaseQuoteSubTotalLine GetNewSubTotalLine()
		{
			var subTotalLineWithMissingInitialisedValues =
				ConstructUIModel<IPurchaseQuoteSubTotalLine, UIPurchaseQuoteSubTotalLine>(
					ObjectService.GetNewSubTotalLine());

			subTotalLineWithMissingInitialisedValues.DefaultDescription = @"Subtotal";
			return subTotalLineWithMissingInitialisedValues;
		}

		private UIPurchaseQuoteItemLine GetNewItemLine()
		{
			return ConstructUIModel<IPurchaseQuoteItemLine, UIPurchaseQuoteItemLine>(ObjectService.GetNewItemLine());
		}

		//this must not be done in the UIModels as it will create a never ending loop
		private UIPurchaseQuoteLineBase GetNewLine(LayoutType type)
		{
			// Items is not handled here and raises ArgumentException; callers use GetNewItemLine
			// for that layout.
			if (type == LayoutType.Misc)
			{
				return ConstructUIModel<IPurchaseQuoteFinancialLine, UIPurchaseQuoteLine>(
					ObjectService.GetNewMiscellaneousLine());
			}

			if (type == LayoutType.Professional)
			{
				return ConstructUIModel<IPurchaseQuoteFinancialLine, UIPurchaseQuoteLine>(
					ObjectService.GetNewProfessionalLine());
			}

			if (type == LayoutType.Standard)
			{
				return ConstructUIModel<IPurchaseQuoteFinancialLine, UIPurchaseQuoteLine>(ObjectService.GetNewLine());
			}

			throw new ArgumentException("Invalid Purchase Layout type");
		}

		public override void AddLine(object currentRow)
		{
			// Item layout gets an item line; every other layout gets the matching financial line.
			var lineToAdd = DataRecord.Lines.LayoutType == LayoutType.Items
				? (UIPurchaseQuoteLineBase)GetNewItemLine()
				: (UIPurchaseQuoteLineBase)GetNewLine(DataRecord.Lines.LayoutType);

			if (currentRow is UIPurchaseQuoteLineBase)
			{
				// The new line goes above the current row, found by matching business object
				// reference; for example a current row at index 3 puts the new line at 3 and moves
				// the row to 4, while a row not found puts it at index 0.
				var indexToInsertAt = 0;

				for (var i = 0; i < DataRecord.Lines.Count; i++)
				{
					if (DataRecord.Lines[i].BusinessObject == ((UIPurchaseQuoteLineBase)currentRow).BusinessObject)
					{
						indexToInsertAt = i;
						break;
					}
				}

				DataRecord.Lines.Insert(indexToInsertAt, lineToAdd);
			}
			else
			{
				DataRecord.Lines.Add(lineToAdd);
			}
		}

		public override void AddHeaderLine(object currentRow)
		{
			var headerLine = GetNewHeaderLine();
			// Same insertion rule as AddLine: above the current row, at index 0 if it is not
			// found, or appended without a row.
			if (currentRow is UIPurchaseQuoteLineBase)
			{
				var indexToInsertAt = 0;

				for (var i = 0; i < DataRecord.Lines.Count; i++)
				{
					if (DataRecord.Lines[i].BusinessObject == ((UIPurchaseQuoteLineBase)currentRow).BusinessObject)
					{
						indexToInsertAt = i;
						break;
					}
				}

				DataRecord.Lines.Insert(indexToInsertAt, headerLine);
			}
			else
			{
				DataRecord.Lines.Add(headerLine);
			}
		}

		public override void AddSubTotalLine(object currentRow)
		{
			var subTotalLine = GetNewSubTotalLine();
			// Same insertion rule as AddLine and AddHeaderLine.
			if (currentRow is UIPurchaseQuoteLineBase)
			{
				var indexToInsertAt = 0;

				for (var i = 0; i < DataRecord.Lines.Count; i++)
				{
					if (DataRecord.Lines[i].BusinessObject == ((UIPurchaseQuoteLineBase)currentRow).BusinessObject)
					{
						indexToInsertAt = i;
						break;
					}
				}

				DataRecord.Lines.Insert(indexToInsertAt, subTotalLine);
			}
			else
			{
				DataRecord.Lines.Add(subTotalLine);
			}
		}

		public override IUIEnterPurchasesLineBase AddNewLine(EnterPurchasesLineTypes lineType)
		{
			IUIEnterPurchasesLineBase lineToAdd = null;

			// An unlisted line type leaves lineToAdd null, so nothing is added and null is
			// returned.
			switch (lineType)
			{
				case EnterPurchasesLineTypes.Header:
					lineToAdd = GetNewHeaderLine();
					break;
				case EnterPurchasesLineTypes.SubTotal:
					lineToAdd = GetNewSubTotalLine();
					break;
				case EnterPurchasesLineTypes.LineItem:
				{
					if (DataRecord.EnterPurchasesLayoutType == LayoutType.Items)
					{
						lineToAdd = GetNewItemLine();
					}
					else
					{
						lineToAdd = GetNewLine(DataRecord.EnterPurchasesLayoutType);
					}

					break;
				}
			}

			if (lineToAdd != null)
				DataRecord.Lines.Add((UIPurchaseQuoteLineBase)lineToAdd);
			return lineToAdd;
		}

		/// <summary>
		/// If neither record hook has set the id yet, it is computed on first read from the
		/// sequence matching the current layout.
		/// </summary>
		public override string EventIdRead => _lastEventIdRead ?? (_lastEventIdRead = GetCurrentLayoutType() == LayoutType.Misc
				       ? Container.NextMiscEventId
				       : Context.GetContainerObject().NextEventId);

		//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		// Save
		//////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
		protected override void SetContainerWithObjectsToProcess(IObjectContainer container,
			List<IUIValidationResult> results)
		{
			// Only quote forms with a quote container are filled; anything else is left untouched.
			if (Context.FormType != EnterPurchasesFormType.Quote)
				return;

			if (!(container is IPurchaseQuoteContainer))
				return;

			var quoteContainer = (IPurchaseQuoteContainer) container;

			var cardId = EntityInfo_GetCardId();

			// Same reset parameters as GetNewItem builds, attached to the container being saved.
			var resetParamemeters = GetResetParameters(cardId);

			quoteContainer.ResetParameters = resetParamemeters;

			quoteContainer.IsInEditTemplateMode = IsInEditTemplateMode;
			quoteContainer.PurchaseQuote = DataRecord.BusinessObject;
			quoteContainer.ActionId = _actionId;

			// Local validation results are appended to the caller's list.
			if (DataRecord is IUIValidatableLocal validatableDataRecord)
				results.AddRange(validatableDataRecord.ValidationResultsLocal());

			// Save-with-reset is true only for plain entry: not reversal, not recurring or
			// template editing (MustExitOnSave), and not close-on-record.
			Context.SaveWithReset = !InReversalMode && !MustExitOnSave && !CloseOnRecord;
		}

		protected override void SaveChangesOnAfterSaveSuccess()
		{
			base.SaveChangesOnAfterSaveSuccess();

			// Remembered to default the next new quote.
			LastUsedTaxInclusive = DataRecord.IsTaxInclusive;
			LastUsedComment = DataRecord.Comment;

			//Clear Supplier Cache since the Supplier's LatestEventDate will be changed
			Context.ClearCache(SetType.Suppliers);

			// Only new quotes store the date, truncated to the day, and reset the entry form.
			if (EntInfo.Mode == EditMode.New)
			{
				LastUsedDateOccurred = DataRecord.DateOccurred.Date;
				ResetPurchaseEntry();
			}
		}

		public override void SetDocumentAction(DocumentAction documentAction, int purchaseId)
		{
			// The single id is wrapped in an array for the service call.
			ObjectService.UpdateDocumentAction(new[] {purchaseId}, documentAction);
		}

		/// <summary>
		/// This controller always reports the Quote status.
		/// </summary>
		public override FormPurchaseStatus FormPurchaseStatus => FormPurchaseStatus.Quote;
	}
}
