/*
 * Declares the core contract behind the sales entry screen. It covers the register entry, customer
 * card, lines, amounts, layout, validation, credit-limit settings, recurring and template modes,
 * activity slips, linked documents and telemetry tracking. Through inheritance it also includes
 * the event, root-entity and in-tray notification contracts, plus ISalesControllerPrint for the
 * saved values. Online payment display is handed to OnlinePaymentHelper. The attachment tracking
 * calls share string file sizes with ConvertFileSizeToKb, and document state checks with
 * IsInvalidDocumentState.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API._Internal.PersistentStore;
using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.InTray;
using VALNEVIK.Huxley.UI.Model.Facades.Reimburse;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	/// <summary>
	/// Inherits ISalesControllerPrint, so the saved ids, layout and invoice status are part of this
	/// contract too.
	/// </summary>
	public interface ISalesControllerBase : IControllerEvent, IControllerRootEntity, ISalesControllerPrint, IReceiveInTrayNotification
	{
		/// <summary>
		/// Read-only. Callers reach online payment settings through this helper.
		/// </summary>
		IOnlinePaymentViewController OnlinePaymentHelper { get; }
		IUISalesRegister SalesRegister { get; }
		bool TransactionsCantBeChanged { get; }
		bool UseCategoryTracking { get; }
		bool UseMultiLocation { get; }
		bool WarnTransNoJobAssigned { get; }
		bool IsDateOccurredInLockPeriod { get; }
		bool UseCreditLimitWarning { get; }
		bool SearchAccountsByName { get; }
		bool SearchItemsByName { get; }
		bool HasBackOrderLink { get; }
		/// <summary>
		/// Works alongside UseCreditLimitWarning.
		/// </summary>
		PreferencesIfCreditLimitExceededOnSaleAction LimitCreditType { get; }

		bool ShowCurrency { get; }
		bool IsDataRecordForeignCurrency { get; }
		bool RequiredCategory { get; }

		void StoreUIDataInput();
		void ResetSaleEntry();
		void LoadReversal();

		int EventLineCount { get; }

		IEnumerable<IUIValidationResult> GetValidationResults();

		void SetSelectedCard(int cardId);
		void SetDefaultValuesForCard();
		void SetSelectedCardPaymentDetails();

		List<KeyValuePair<AddressNames, string>> GetAddressNamesList();
		List<KeyValuePair<UIDocumentAction, string>> GetDeliveryTypeList();

		/// <summary>
		/// Returns a bool. The purchase version returns nothing.
		/// </summary>
		bool SetLayoutType(LayoutType layoutType, bool copyLines);

		decimal GetSaleAmount();
		decimal GetSaleBalanceDue();
		void AddLine(object currentRow);
		void AddHeaderLine(object currentRow);
		void AddSubTotalLine(object currentRow);
		/// <summary>
		/// Takes a line type and returns a typed line. The Add methods above take the row as an
		/// untyped object.
		/// </summary>
		IUIEnterSalesLineBase AddNewLine(EnterSalesLineTypes lineType);
		void AddReimbursementLine(UICustomerReimburseSummary reimburseSummary);
		void CloneEnterSalesDataRecord(object cloneFrom);

		bool IsLineEmpty(object currentRow);

		UIEnterSalesCustomer SelectedCard { get; }
		bool IsCardSelected { get; }
		/// <summary>
		/// Settable, unlike most card state here.
		/// </summary>
		bool CustomerChanged { get; set; }
		bool IsConverted { get; }
		bool IsDeleted { get; }

		/// <summary>
		/// A flag, with GetExistingSalesQuoteOrders returning the entries themselves.
		/// </summary>
		bool IsExistingSalesQuoteOrders { get; }
		IEnumerable<IUISalesRegister> GetExistingSalesQuoteOrders();

		/// <summary>
		/// Returns Sales.ReimburseState for the given card. Values are NoJobs 0, NoJobsTracked 1
		/// and CanReimburse 2.
		/// </summary>
		ReimburseState GetReimburseState(int cardId);

		LayoutType GetCurrentLayoutType();
		IDictionary<string, PropertyObject> GetCurrentProperties();
		decimal OriginalBalanceDue { get; }
		/// <summary>
		/// Takes no screen caption. The purchase version does.
		/// </summary>
		object[] GetRecapParameters();
		string EventIdRead { get; }
		IBusinessObject GetBusinessObject();

		bool IsInRecurringMode { get; set; }
		IScheduleList RecurringSource { get; }
		void ValidateDataRecord();
		IEnumerable<IValidationResult> GetTemplateValidationResults();
        void ResetData();

		bool IsInEditTemplateMode { get; }
		bool MustExitOnSave { get; set; }
		IScheduleList EditTemplateSource { get; }

		UIActivitySlipTransaction ActivitySlipTransaction { get; set; }

		/// <summary>
		/// Settable here. Unknown (0) is the default.
		/// </summary>
		SalesLoadActionParameter SalesLoadAction { get; set; }
		int? ReferredActivitySlipTransactionId { get; set; }

		/// <summary>
		/// The container defaults to null, so most callers can leave it out.
		/// </summary>
		void AddActivitySlipTransaction(UIActivitySlipTransaction activitySlipTransaction, bool consolidate, bool useNotes, ISaleContainer container = null);

		/// <summary>
		/// Set-only, so callers can raise or clear the flag but never read it through this
		/// interface.
		/// </summary>
		bool IsInitialisingLayout { set; }
		bool IsHybridLayout { get; }
		void LoadTemplateAsNewSales();

		void SetupValidation(IUIViewPresenter uiViewPresenter);

		bool CloseOnRecord { get; }

		IEnterSaleContext Context { get; }

		void Publish(IEnterSalesPublishEvent publishEvent);
		void CloseQuoteViewIfDeleted(IUIViewPresenter viewPresenter);
		bool HasPayments();
		bool CurrencyAndExchangeRateAreEditable { get; }

		/// <summary>
		/// Four arguments are required and eight optional ones default to null. Nullable bools let
		/// a caller leave a value unknown instead of false. For example, passing only
		/// surchargeEnabled: true by name leaves the other seven optional values null.
		/// </summary>
		void TrackTransaction(TrackableMetricValue.TransactionAction action, EnterSalesFormType salesFormType, bool isForeignTransaction, string currencyCode,
			bool? onlinePaymentEnabled = null, bool? useLiveRate = null, bool? isUsingCustomRate = null, long? durationInMilliseconds = null, 
			bool? bPayStatus = null, bool? surchargeEnabled = null, bool? paymentScheduleButtonClicked = null, IList<IInvoicePaymentSchedule> schedules = null);
		bool UnlinkDocument();

		IConveyLinkedDocumentsContainer LinkedDocumentContainer { get; }

		void TrackOpenSalesAttachmentWindow();
		/// <summary>
		/// The file size is a string here. ConvertFileSizeToKb also returns a string.
		/// </summary>
		void TrackAddSalesAttachment(string fileSizeInKb, string fileType);
		void TrackRemoveSalesAttachment(string fileSizeInKb, string fileType);
		/// <summary>
		/// Uses the same state type that IsInvalidDocumentState checks.
		/// </summary>
		void TrackFailedToAttachDocument(NewDocumentState invalidState);

		void TrackPartialPaymentFakeDoor(PartialPaymentFakeDoorAction action);

		string ConvertFileSizeToKb(string fileSizeInBytes);
		bool IsInvalidDocumentState(NewDocumentState state);
	}
}
