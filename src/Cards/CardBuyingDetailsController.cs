/*
 * Holds the buying-details side of a supplier card: it builds localised option lists for purchase
 * layout and payment terms, seeds defaults on a new record, maps the layout to a form subtype and
 * reports the amount past due. The past-due figure comes from a value set with
 * InjectCurrentlyPastDue when there is one, and otherwise from a presentation service. The
 * taxable-payments flag set by SetCardAsReportTaxablePayments is only stored until
 * SetContainerWithObjectsToProcess copies it onto the container, so it must be set before that
 * call.
 */
#region Usings

using System.Collections.Generic;

using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Cards.Services;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.API.Base.Messages;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.API.Base;

#endregion

namespace VALNEVIK.Huxley.UI.Controllers.Cards
{
    public class CardBuyingDetailsController : BaseControllerEntity<ICardService, ICard, ISupplier, UISupplierList, UISupplier>
    {

        /// <summary>
        /// Null means nothing was injected, so GetCurrentlyPastDue asks the presentation service
        /// instead.
        /// </summary>
        private decimal? _currentlyPastDue;
        /// <summary>
        /// Created on first need and then reused.
        /// </summary>
        private IPresentationCardFileService _presentationCardFileService;
        /// <summary>
        /// Defaults to false until SetCardAsReportTaxablePayments is called.
        /// </summary>
        private bool _setAllTransactionAsTaxablePaymentsReporting;

        public new ICardDetailContext Context
        {
            // Hides the base Context to expose it as ICardDetailContext; the cast throws if the base
            // context is of another type.
            get { return (ICardDetailContext) base.Context; }
        }

        /// <summary>
        /// Returns five pairs in fixed order, each layout with its text localised for the current
        /// ProductProfile.
        /// </summary>
        public List<KeyValuePair<PurchaseLayoutType, string>> GetLocalisedPurchaseLayoutList()
        {
            return new List<KeyValuePair<PurchaseLayoutType, string>>
                {
                    new KeyValuePair<PurchaseLayoutType, string>(PurchaseLayoutType.NoLayout,PurchaseLayoutType.NoLayout.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<PurchaseLayoutType, string>(PurchaseLayoutType.Column,PurchaseLayoutType.Column.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<PurchaseLayoutType, string>(PurchaseLayoutType.Service,PurchaseLayoutType.Service.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<PurchaseLayoutType, string>(PurchaseLayoutType.ItemForKit,PurchaseLayoutType.ItemForKit.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<PurchaseLayoutType, string>(PurchaseLayoutType.Transaction,PurchaseLayoutType.Transaction.GetLocalisedText(ProductProfile))
                };
        }

        /// <summary>
        /// Six pairs, one per payment-terms type, each with text localised for the current
        /// ProductProfile.
        /// </summary>
        public List<KeyValuePair<TermsPaymentType, string>> GetLocalisedTermsPaymentTypeList()
        {
            return new List<KeyValuePair<TermsPaymentType, string>>
                {
                    new KeyValuePair<TermsPaymentType, string>(TermsPaymentType.None, TermsPaymentType.None.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<TermsPaymentType, string>(TermsPaymentType.NetX, TermsPaymentType.NetX.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<TermsPaymentType, string>(TermsPaymentType.AfterCurrent, TermsPaymentType.AfterCurrent.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<TermsPaymentType, string>(TermsPaymentType.PreviousMonthXth, TermsPaymentType.PreviousMonthXth.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<TermsPaymentType, string>(TermsPaymentType.XthFollMonth, TermsPaymentType.XthFollMonth.GetLocalisedText(ProductProfile)),
                    new KeyValuePair<TermsPaymentType, string>(TermsPaymentType.XthAfterCurrent, TermsPaymentType.XthAfterCurrent.GetLocalisedText(ProductProfile))
                };
        }

        /// <summary>
        /// Reads the DataRecord property, not the parameter. Defaults are applied only when
        /// BuyingDetails exists; a record without it is left unchanged.
        /// </summary>
        protected override void OnAfterDataRecordCreated(UISupplier dataRecord)
        {
            if (DataRecord.BuyingDetails != null)
            {
                DataRecord.BuyingDetails.TaxCodeId = CompanyPreferences.DefaultSupplierTaxStatusTaxCodeId;
                DataRecord.BuyingDetails.FreightTaxCodeId = CompanyPreferences.DefaultSupplierFreightTaxCodeId;
                // The company setting is cast straight to the enum, so its number must match a
                // PurchaseLayoutType value.
                DataRecord.BuyingDetails.PurchaseLayout = (PurchaseLayoutType) CompanySettings.DefaultPurchaseLayout;
                DataRecord.BuyingDetails.PurchaseDelivery = UIDocumentAction.NotSet;
            }
        }

        /// <summary>
        /// Tries three sources in order: the injected value, then the presentation service for this
        /// record's Id, then zero.
        /// </summary>
        public decimal GetCurrentlyPastDue()
        {
            // Use an injected value
            if (_currentlyPastDue.HasValue)
            {
                return _currentlyPastDue.Value;
            }

            // Make sure we can get presentation services
            if (_presentationCardFileService == null)
            {
                // If CreateService returns null, the field stays null, so the next call tries
                // again and returns zero meanwhile.
                _presentationCardFileService = Context.CreateService<IPresentationCardFileService>();
            }
            if (_presentationCardFileService != null)
            {
                return _presentationCardFileService.GetSupplierCurrentlyPastDue(DataRecord.Id);
            }

            // Return zero
            return 0.0m;
        }

        /// <summary>
        /// Column maps to Item. NoLayout, Transaction and any other layout give
        /// default(FormSubCategories), as does a record with no BuyingDetails.
        /// </summary>
        public FormSubCategories ResetFormTemplateType()
        {
			FormSubCategories subtype = default(FormSubCategories);
            if (DataRecord.BuyingDetails != null)
            {
                switch (DataRecord.BuyingDetails.PurchaseLayout)
                {
                    case PurchaseLayoutType.ItemForKit:
                        subtype = FormSubCategories.ItemForKit;
                        break;
                    case PurchaseLayoutType.Service:
                        subtype = FormSubCategories.Service;
                        break;
                    case PurchaseLayoutType.Column:
                        subtype = FormSubCategories.Item;
                        break;
                }
            }
            return subtype;
        }

        /// <summary>
        /// The shown code has no way to clear an injected value, so it wins over the service on
        /// every later call.
        /// </summary>
        public void InjectCurrentlyPastDue(decimal currentlyPastDue)
        {
            _currentlyPastDue = currentlyPastDue;
        }

        /// <summary>
        /// Copies the flag only when the container is an ICardContainer; other containers skip it
        /// but still reach the base call.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            var cardContainer = container as ICardContainer;
            if (cardContainer != null)
            {
                cardContainer.SetAllTransactionAsTaxablePaymentsReporting = _setAllTransactionAsTaxablePaymentsReporting;
            }
            // Runs after the flag is set, so the base processing already sees the updated
            // container.
            base.SetContainerWithObjectsToProcess(container, results);
        }

        /// <summary>
        /// Only stores the flag; nothing changes until the container is filled.
        /// </summary>
        public void SetCardAsReportTaxablePayments(bool updateTransactionsAsTaxablePaymentsReporting)
        {
            _setAllTransactionAsTaxablePaymentsReporting = updateTransactionsAsTaxablePaymentsReporting;
        }
    }
}
