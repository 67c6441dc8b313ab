/*
 * Core of the Receive Money form controller, built on the generic event controller for cash
 * receipt events. On save, SetContainerWithObjectsToProcess copies the UI record, payment details,
 * mode flags and reset parameters into the container and adds local validation. After the
 * container is processed, OnProcessContainerSuccess records the saved id and remembered values.
 * SaveChangesOnAfterSaveSuccess then stores currency, tax-inclusive and receipt-status choices and
 * resets the record for the next entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;
using VALNEVIK.Huxley.UI.Model.Facades.Currency;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.RecurringTransaction;

namespace VALNEVIK.Huxley.UI.Controllers.Banking
{
    /// <summary>
    /// Controlling all the UI logic and rules of the Receive Money Form
    /// </summary>
    public partial class ReceiveMoneyController :
        BaseControllerEvent<IIntCashReceiptEventService, ICashReceiptEvent, UICashReceiptEventList, UICashReceiptEvent>
    {
        /// <summary>
        /// Raised when the record's foreign currency id changes.
        /// </summary>
        public Action CurrencyChanged;

        #region Methods

        /// <summary>
        /// Lists every UIDocumentAction value paired with its localised text for the current
        /// product profile.
        /// </summary>
        public List<KeyValuePair<UIDocumentAction, string>> GetReceiptMethodTypeList()
        {
            return Enum.GetValues(typeof(UIDocumentAction)).Cast<UIDocumentAction>()
                .Select(aDeliveryType =>
                    new KeyValuePair<UIDocumentAction, string>(aDeliveryType,
                        aDeliveryType.GetLocalisedText(this.ProductProfile)))
                        .ToList();
        }

        public bool ShouldShowReceiptDeliveryStatus()
        {
            return ReceiptDeliveryStatusVisibility.ShouldShow(this.IsOnlineFile, this.ComplianceRegion, Context.FeatureIsEnabledForCompany(Features.AllowForIRIS));
        }

        protected override void SaveChangesOnAfterSaveSuccess()
        {
            base.SaveChangesOnAfterSaveSuccess();
            ClearDataForRebinding();
        }

        /// <summary>
        /// The currency, tax-inclusive flag and receipt status are read from DataRecord before
        /// ResetData runs. A missing exchange rate is stored as 1.0.
        /// </summary>
        private void ClearDataForRebinding()
        {
            this.LastUsedCurrencyInfo = DataRecord.ForeignCurrencyId.HasValue
                ? new UICurrencyInfo(
                    DataRecord.ForeignCurrencyId.Value,
                    DataRecord.ForeignCurrencyCode,
                    DataRecord.CurrencyExchangeRate.GetValueOrDefault(1.0m))
                : null;

            // queue up for next call
            LastUsedTaxInclusive = DataRecord.IsTaxInclusive;
            LastUsedReceiptStatus = DataRecord.ReceiptStatus;
            ResetData();
            _updateTemplateOnSave = false;
        }

        public ReceiveMoneyController()
        {
        }

        public new IReceiveMoneyContext Context
        {
            get { return base.Context as IReceiveMoneyContext; }
        }

        /// <summary>
        /// Prefers the id captured from the last save and falls back to the current record's id.
        /// </summary>
        public int? GetFormReturnValue()
        {
            return _lastCreatedId ?? DataRecord.Id;
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            ICashReceiptEvent dataRecord = DataRecord.BusinessObject;

            if (dataRecord == null)
            {
                return;
            }

            // A missing banking-details object is taken from the payment details facade, and the
            // selected payment method id is copied into it.
            if (dataRecord.PaymentBankingDetails == null)
            {
                dataRecord.PaymentBankingDetails = DataRecord.PaymentDetails.BusinessObject;
            }

            if (DataRecord.PaymentMethod != null)
            {
                dataRecord.PaymentBankingDetails.PaymentMethodId = DataRecord.PaymentMethod.Id;
            }

            var receiveMoneyContainer = container as IReceiveMoneyContainer;
            if (receiveMoneyContainer == null) return;

            IReceiveMoneyResetParameters resetParameters = GetResetParameters();

            receiveMoneyContainer.ResetParameters = resetParameters;

            receiveMoneyContainer.CashReceiptEvent = dataRecord;
            receiveMoneyContainer.UpdatePaymentDetails = DataRecord.UpdateCustomerPaymentDetails;
            receiveMoneyContainer.IsInEditTemplateMode = IsInEditTemplateMode;

            // Only receipts opened from a bank statement are marked ready for reconciliation.
            receiveMoneyContainer.IsReadyForReconciliation = IsCalledFrom(CallingForm.GetStatement);
            receiveMoneyContainer.ActionId = _actionId;
            receiveMoneyContainer.UpdateTemplateOnSave = _updateTemplateOnSave;

            if (DataRecord.Card != null)
            {
                receiveMoneyContainer.CashReceiptCardType = DataRecord.Card.Type;
            }

            IUIValidatableLocal currentObject = DataRecord;
            // Local UI validation results are added to the results list after the container has
            // been filled.
            results.AddRange(currentObject.ValidationResultsLocal());

            // The form resets for another entry after saving only when it is not a reversal, does
            // not have to exit on save, and does not close on record.
            Context.SaveWithReset = !InReversalMode && !MustExitOnSave && !CloseOnRecord;
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            DataRecord.ResetIsDirty();
            SetLastUsedPaymentMethod();

            // The occurrence date is remembered only for new receipts, not for edits.
            if (EntInfo.Mode == EditMode.Add)
            {
                LastUsedDateOccurred = DataRecord.DateOccurred;
            }

            this._lastCreatedId = null;
            this._lastCreatedEventId = null;

            // The saved id and event number are picked up only from a concrete ReceiveMoneyContext
            // that reports an UpdatedId; otherwise both stay null.
            var cashContext = Context as ReceiveMoneyContext;
            if (cashContext == null)
                return;
            
            if (cashContext.UpdatedId != null)
            {
                this._lastCreatedId = cashContext.UpdatedId;
                this._lastCreatedEventId = cashContext.SavedEventId;
            }  
        }

        #endregion
    }
}
