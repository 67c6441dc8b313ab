/*
 * Declares the core contract behind the purchase entry screen. It covers the register entry,
 * lines, supplier card, amounts, layout, validation, currency, recurring and template modes, and
 * linking in-tray documents. Through inheritance it also includes the event, root-entity and
 * in-tray unlink contracts, plus IPurchasesControllerPrint for the saved values. Several members
 * take an untyped row object, so callers pass grid rows as they are. A number of modes, such as
 * recurring mode and the in-tray action, are settable flags kept on the controller itself.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API._Internal.PersistentStore;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Controllers.Purchases
{
	/// <summary>
	/// Inherits IPurchasesControllerPrint, so the saved ids, layout and status are part of this
	/// contract too.
	/// </summary>
	public interface IPurchasesControllerBase : IControllerEvent, IControllerRootEntity, IPurchasesControllerPrint, IDoInTrayUnlink
	{
		IUIPurchaseRegister PurchaseRegister { get; }
		IConveyLinkedDocumentsContainer LinkedDocumentContainer { get; }

        /// <summary>
        /// Returns nothing. UnlinkDocument, by contrast, returns a bool.
        /// </summary>
        void UnlinkAll();

		bool TransactionsCantBeChanged { get; }
		
		/// <summary>
		/// Kept apart from TransactionsCantBeChanged, so the two locks can differ.
		/// </summary>
		bool OrderCantBeChanged { get; }
				
		bool UseCategoryTracking { get; }

		bool UseMultiLocation { get; }

		bool WarnTransNoJobAssigned { get; }

        bool WarnVendorHasNoABN { get; }

		bool IsDateOccurredInLockPeriod { get; }

		bool SearchAccountsByName { get; }

		bool SearchItemsByName { get; }

		bool HasBackOrderLink { get; }

		bool ShowCurrency { get; }

		bool RequiredCategory { get; }

        /// <summary>
        /// Get-only here. The sales controller exposes its load action with a setter. Unknown (0)
        /// is the enum default.
        /// </summary>
        PurchasesLoadActionParameter PurchasesLoadAction { get; }

        void ResetPurchaseEntry();

        void LoadReversal();

		int EventLineCount { get; }

		/// <summary>
		/// These two item-receiving checks are separate flags.
		/// </summary>
		bool HaveItemsToReceive { get; }
		bool HasReceivedAtLeastOneItem { get; }

		/// <summary>
		/// Returns UI validation results. GetTemplateValidationResults returns the core
		/// IValidationResult type instead.
		/// </summary>
		IEnumerable<IUIValidationResult> GetValidationResults();

		void SetSelectedCard(int cardId);
		void SetDefaultValuesForCard();

		/// <summary>
		/// Each pair links an enum value to its display string, ready for binding to a list.
		/// </summary>
		List<KeyValuePair<AddressNamesPurchase, string>> GetAddressNamesList();
		List<KeyValuePair<UIDocumentAction, string>> GetDeliveryTypeList();

		string CompanyAddress { get; }

		/// <summary>
		/// Returns nothing. The sales version of SetLayoutType returns a bool.
		/// </summary>
		void SetLayoutType(LayoutType layoutType, bool copyLines);

        decimal GetPurchaseAmount();
        decimal GetPurchaseBalanceDue();
	    decimal GetPurchaseTaxTotal();

		/// <summary>
		/// The three Add methods take the grid row as an untyped object. AddNewLine takes a line
		/// type and returns a typed line.
		/// </summary>
		void AddLine(object currentRow);
		void AddHeaderLine(object currentRow);
		void AddSubTotalLine(object currentRow);
		IUIEnterPurchasesLineBase AddNewLine(EnterPurchasesLineTypes lineType);
		void CloneEnterPurchaseDataRecord(object From);
		void SetDefaultJobOnLines(UIJobLookup job);

		bool IsLineEmpty(object currentRow);

		UISupplier SelectedCard { get; }
		bool IsCardSelected { get; }
		bool IsConverted { get; }
		bool IsConvertedFromQuote { get; }
		bool IsConvertedFromPurchaseOrderToReceiveItem { get; }
		/// <summary>
		/// Settable, unlike the neighbouring conversion flags, which are read-only.
		/// </summary>
		SavePurchaseOrderReceiveItem SavePurchaseOrderReceiveItem { get; set; }
		bool IsCreatedFromSaleOrItem { get; }
		bool IsDeleted { get; }
		bool CloseOnRecord { get; }

		LayoutType GetCurrentLayoutType();
		IDictionary<string, PropertyObject> GetCurrentProperties();
	    /// <summary>
	    /// Takes the screen caption. The sales version takes no arguments.
	    /// </summary>
	    object[] GetRecapParameters(string screenCaption);
	    object[] GetConfirmChequeParameters();
		IBusinessObject GetBusinessObject();

		/// <summary>
		/// Recurring mode can be switched by callers. RecurringSource is the read-only schedule
		/// list that goes with it.
		/// </summary>
		bool IsInRecurringMode { get; set; }
		IScheduleList RecurringSource { get; }
		decimal OriginalBalanceDue { get; }
		bool IsDirty { get; }
		string EventIdRead { get; }
		IEnumerable<IValidationResult> GetTemplateValidationResults();
        void ResetData();
		/// <summary>
		/// Edit-template mode comes with its template id, the exit-on-save flag and the source
		/// schedule list.
		/// </summary>
		bool IsInEditTemplateMode { get; }
		int EditTemplateId { get; }
		bool MustExitOnSave { get; set; }
		IScheduleList EditTemplateSource { get; }

		string GetUserPropertyString(string propertyname);
		bool HasPayments();
		
		bool CurrencyAndExchangeRateAreEditable { get; }

		void LoadTemplateAsNewPurchase();

		void SetupValidation(IUIViewPresenter uiViewPresenter);

		void SetPurchaseTypeChanged();

		IEnterPurchaseContext Context { get; }
		bool IsTaxReportable { get; }
		bool ShouldShowTaxReportable { get; }
		bool IsTaxReportableEnabled { get; }

		UIDocument InTrayDocument { get; set; }
		/// <summary>
		/// NotInTray is the enum default (0), so an unset Action means no in-tray document.
		/// </summary>
		InTrayAction Action { get; set; }
		IPreFillFieldIndicatorState PreFillFieldIndicatorState { get; set; }

		void ViewClosing();
		
		void ProcessDocumentsAfterRecord();
		bool UnlinkDocument();

		void Publish(IEnterPurchasesPublishEvent publishEvent);
		void CloseQuoteViewIfDeleted(IUIViewPresenter viewPresenter);

		/// <summary>
		/// Every argument is nullable, so a call can clear the currency id and rate.
		/// </summary>
		void SetCurrency(int? currencyId, string currencyCode, decimal? exchangeRate);

		bool IsDataRecordForeignCurrency { get; }
		bool IsHybridLayout { get; }
	}
}
