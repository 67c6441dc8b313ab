/*
 * Decides which online payment and surcharge controls an enter-sales screen shows. It works from
 * the compliance region, the online payment and surcharging registration statuses in the sales
 * context, and the record being edited. RenderOnlinePaymentSettings is the entry point and raises
 * events that view code subscribes to. It first hides everything when the record is not a usable
 * sale event, then takes either an Australian path (payment options shown, surcharge hidden) or a
 * New Zealand path that also renders the surcharge panel. The other public Should/Show/Get methods
 * answer single questions the view asks about labels, logos, tooltips and button text. Nothing is
 * cached except the lazily built surcharge-removal helper, so each call re-reads the context and
 * the record.
 */
using System;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Events;
using VALNEVIK.Huxley.UI.Resources;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    public class OnlinePaymentViewController<TUiEnt> : IOnlinePaymentViewController where TUiEnt : class
    {
        /// <summary>
        /// The sales controller supplies both the context and, through IControllerBusinessObject,
        /// the record being edited.
        /// </summary>
        private readonly ISalesControllerBase _salesController;
        private IRbaSurchargeRemovalHelper _rbaSurchargeRemovalHelper;
        private readonly IEnterSaleContext _context;

        public OnlinePaymentViewController(ISalesControllerBase salesController)
        {
            _salesController = salesController;
            _context = _salesController.Context;
        }
        /// <summary>
        /// Built from the context on first access and reused after that; only the fees label
        /// methods use it.
        /// </summary>
        private IRbaSurchargeRemovalHelper RbaSurchargeRemovalHelper => _rbaSurchargeRemovalHelper ?? (_rbaSurchargeRemovalHelper = new RbaSurchargeRemovalHelper(_context));


        /// <summary>
        /// Fetched again from the sales controller on every access, so it follows record changes;
        /// it is null when the record is not a TUiEnt.
        /// </summary>
        private TUiEnt DataRecord => ((IControllerBusinessObject)_salesController).GetDataRecord() as TUiEnt;
        
        /// <summary>
        /// TUiEnt is generic, so each cast goes through object first. A record that is none of the
        /// three sale types gives -1 cast to LayoutType, which is not compared as DataPro anywhere
        /// here.
        /// </summary>
        private LayoutType EnterSalesLayoutType
        {
            get
            {
                if (DataRecord is UISaleEvent)
                {
                    return ((UISaleEvent)(object)DataRecord).EnterSalesLayoutType;
                }
                if (DataRecord is UISaleOrder)
                {
                    return ((UISaleOrder)(object)DataRecord).EnterSalesLayoutType;
                }
                if (DataRecord is UISaleQuote)
                {
                    return ((UISaleQuote)(object)DataRecord).EnterSalesLayoutType;
                }
                return (LayoutType)(-1);
            }
        }
        
        private OnlinePaymentsRegistrationStatus OnlinePaymentRegistrationStatus =>
            _context.OnlineRegistration.OnlinePaymentsRegistrationStatus;

        /// <summary>
        /// Events for the view to subscribe to; each raiser uses ?. so raising an event with no
        /// subscriber does nothing.
        /// </summary>
        public event EventHandler HideAllOnlinePaymentHandler;
        public event EventHandler ShowOnlinePaymentHandler;
        public event EventHandler HideSurchargeHandler;
        public event EventHandler ShowSurchargeEnabledHandler;
        public event EventHandler ShowSurchargeDisabledHandler;
        public event EventHandler ShowPaymentOptionHandler;
        public event EventHandler HidePaymentOptionsHandler;
        public event EventHandler RefreshOnlinePaymentHandler;

        private void OnHideAllOnlinePaymentControls()
        {
            HideAllOnlinePaymentHandler?.Invoke(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// Refresh is raised after show so the view redraws the panel it has just made visible.
        /// </summary>
        protected void OnShowOnlinePaymentWithRegistrationStatus()
        {
            ShowOnlinePaymentHandler?.Invoke(this, EventArgs.Empty);
            RefreshOnlinePaymentHandler?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Australian path: the payment options panel is shown and refreshed, and the surcharge is
        /// always hidden, which matches ShouldHideSurcharge returning true for Australia.
        /// </summary>
        private void ShowCorrectOnlinePaymentPanelForAU()
        {
            ShowPaymentOptionHandler?.Invoke(this, EventArgs.Empty);
            RefreshOnlinePaymentHandler?.Invoke(this, EventArgs.Empty);
            OnHideSurcharge();
        }
        private void OnHidePaymentOptions()
        {
            HidePaymentOptionsHandler?.Invoke(this, EventArgs.Empty);
        }
        private void OnHideSurcharge()
        {
            HideSurchargeHandler?.Invoke(this, EventArgs.Empty);
        }
        private void OnShowSurchargeEnabled()
        {
            ShowSurchargeEnabledHandler?.Invoke(this, EventArgs.Empty);
        }
        private void OnShowSurchargeDisabled()
        {
            ShowSurchargeDisabledHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Order matters: the hide check runs first, so a non-sale record, a DataPro layout or a
        /// local file hides everything in any region. Every region other than Australia takes the
        /// New Zealand path.
        /// </summary>
        public void RenderOnlinePaymentSettings()
        {
            if (ShouldHideOnlinePayment())
            {
                OnHideAllOnlinePaymentControls();
                return;
            }
            if (_context.ComplianceRegion == ComplianceRegion.Australia)
            {
                ShowCorrectOnlinePaymentPanelForAU();
                return;
            }
            ShowCorrectOnlinePaymentPanelForNZ();
        }

        private void ShowCorrectOnlinePaymentPanelForNZ()
        {
            OnHidePaymentOptions();
            OnShowOnlinePaymentWithRegistrationStatus();
            // Online payment counts as enabled only when registration is Active and the sale
            // event's method is Stripe; a non-sale record gives a null method and so false.
            bool isOnlinePaymentEnabled = OnlinePaymentRegistrationStatus == OnlinePaymentsRegistrationStatus.Active && ((DataRecord as UISaleEvent)?.OnlinePaymentMethod == LinkedPaymentProcessorType.Stripe);
            RenderSurchargePanel(isOnlinePaymentEnabled);
        }

        /// <summary>
        /// Checks run in this order and the first match wins. If online payment is disabled, or
        /// surcharging is neither Active nor Inactive, the last branch hides the panel. Example:
        /// New Zealand, Stripe, registration Active, surcharging Inactive gives ShouldHideSurcharge
        /// false, ShouldEnableSurcharge false and ShouldDisableSurcharge true, so the disabled
        /// surcharge panel is shown.
        /// </summary>
        public void RenderSurchargePanel(bool isOnlinePaymentEnabled)
        {
            if (ShouldHideSurcharge())
            {
                OnHideSurcharge();
            }
            else if (ShouldEnableSurcharge(isOnlinePaymentEnabled))
            {
                OnShowSurchargeEnabled();
            }
            else if (ShouldDisableSurcharge(isOnlinePaymentEnabled))
            {
                OnShowSurchargeDisabled();
            }
            else
            {
                OnHideSurcharge();
            }
        }

        public bool ShouldShowOnlinePaymentCheckBox()
        {
            return _context.ComplianceRegion == ComplianceRegion.NewZealand
                   && (OnlinePaymentRegistrationStatus == OnlinePaymentsRegistrationStatus.Active ||
                       OnlinePaymentRegistrationStatus == OnlinePaymentsRegistrationStatus.ProcessorSetupRequired);
        }
        /// <summary>
        /// Returns true for any record that is not a UISaleEvent, so orders and quotes never show
        /// online payment controls.
        /// </summary>
        public bool ShouldHideOnlinePayment()
        {
            if (!(DataRecord is UISaleEvent))
            {
                return true;
            }
            return EnterSalesLayoutType == LayoutType.DataPro || _context.IsLocalFile;
        }
        /// <summary>
        /// Setup is offered only in New Zealand, and only while registration is NotRegistered,
        /// Inactive or SetupInProgress.
        /// </summary>
        public bool ShouldShowOnlinePaymentSetup()
        {
            return _context.ComplianceRegion == ComplianceRegion.NewZealand
                && (OnlinePaymentRegistrationStatus == OnlinePaymentsRegistrationStatus.NotRegistered
                    || OnlinePaymentRegistrationStatus == OnlinePaymentsRegistrationStatus.Inactive
                    || OnlinePaymentRegistrationStatus == OnlinePaymentsRegistrationStatus.SetupInProgress
                   );
        }

        public bool ShouldShowOnlinePaymentSetupToolTips()
        {
            return _context.ComplianceRegion == ComplianceRegion.NewZealand
                   && OnlinePaymentRegistrationStatus == OnlinePaymentsRegistrationStatus.SetupInProgress;
        }
        public bool ShouldShowPaymentOptionSettings()
        {
            return _context.ComplianceRegion == ComplianceRegion.Australia;
        }
        /// <summary>
        /// Australia always hides. In New Zealand, when there is no Stripe method (including a null
        /// method or a non-sale record), it hides only if surcharging is NotRegistered. Every other
        /// case, including other regions and New Zealand with Stripe, returns false and leaves the
        /// choice to the enable and disable checks.
        /// </summary>
        private bool ShouldHideSurcharge()
        {
            if (_context.ComplianceRegion != ComplianceRegion.Australia)
            {
                if (_context.ComplianceRegion == ComplianceRegion.NewZealand && (
                        DataRecord is UISaleEvent { OnlinePaymentMethod: not LinkedPaymentProcessorType.Stripe }
                        || (DataRecord as UISaleEvent)?.OnlinePaymentMethod == null))
                {
                    return _context.CustomerPaymentSurchargingRegistrationStatus == CustomerPaymentSurchargingRegistrationStatus.NotRegistered;
                }

                return false;
            }

            return true;
        }
        public bool ShouldEnableSurcharge(bool isOnlinePaymentEnabled)
        {
            return isOnlinePaymentEnabled && _context.CustomerPaymentSurchargingRegistrationStatus == CustomerPaymentSurchargingRegistrationStatus.Active;
        }
        public bool ShouldDisableSurcharge(bool isOnlinePaymentEnabled)
        {
            return isOnlinePaymentEnabled && _context.CustomerPaymentSurchargingRegistrationStatus == CustomerPaymentSurchargingRegistrationStatus.Inactive;
        }

        public bool ShowCardsAndWalletLogo()
        {
            return OnlinePaymentRegistrationStatus == OnlinePaymentsRegistrationStatus.Active &&
                   _context.ComplianceRegion == ComplianceRegion.Australia &&
                   (DataRecord as UISaleEvent)?.OnlinePaymentMethod == LinkedPaymentProcessorType.Stripe;
        }

        /// <summary>
        /// BPay needs Active registration, Stripe as the method and CanApplyBPay set. Region is not
        /// checked here, unlike the cards and wallet logo.
        /// </summary>
        public bool ShowBPayLogo()
        {
            bool isBPayActive = (DataRecord as UISaleEvent)?.OnlinePaymentMethod == LinkedPaymentProcessorType.Stripe;
            return OnlinePaymentRegistrationStatus == OnlinePaymentsRegistrationStatus.Active && isBPayActive &&
                   (DataRecord as UISaleEvent)?.CanApplyBPay == true;
        }

        /// <summary>
        /// With surcharge removal enabled, the label shows for Active plus Stripe in any region.
        /// Otherwise it also needs Australia and CanApplySurcharge false; the ?? true makes a
        /// missing sale event count as surcharge allowed, so the label stays hidden.
        /// </summary>
        public bool ShouldShowOnlinePaymentFeesLabel()
        {
            var saleEvent = DataRecord as UISaleEvent;
            if (RbaSurchargeRemovalHelper.IsSurchargeRemovalEnabled())
            {
                return OnlinePaymentRegistrationStatus == OnlinePaymentsRegistrationStatus.Active
                       && saleEvent?.OnlinePaymentMethod == LinkedPaymentProcessorType.Stripe;
            }
            return OnlinePaymentRegistrationStatus == OnlinePaymentsRegistrationStatus.Active
                   && saleEvent?.OnlinePaymentMethod == LinkedPaymentProcessorType.Stripe
                   && _context.ComplianceRegion == ComplianceRegion.Australia && !(saleEvent?.CanApplySurcharge ?? true);
        }

        /// <summary>
        /// The text follows the same surcharge-removal flag as ShouldShowOnlinePaymentFeesLabel, so
        /// the two read together.
        /// </summary>
        public string GetOnlinePaymentFeesLabelText()
        {
            if (!RbaSurchargeRemovalHelper.IsSurchargeRemovalEnabled())
            {
                return Languages.EnterSalesBase_OnlinePayment_SurchargingOFF;
            }

            return Languages.EnterSalesBase_OnlinePayment_FeesApply;
        }

        public string GetSetupButtonText()
        {
            // Default text for every status other than NotRegistered and SetupInProgress, such as
            // Active or Inactive.
            var stringValue = Languages.EnterSalesBase_OnlinePaymentsSetupButton_EnableOnlinePayments;

            switch (OnlinePaymentRegistrationStatus)
            {
                case OnlinePaymentsRegistrationStatus.NotRegistered:
                    stringValue = Languages.EnterSalesBase_OnlinePaymentsSetupButton_GetSetup;
                    break;
                case OnlinePaymentsRegistrationStatus.SetupInProgress:
                    stringValue = Languages.EnterSalesBase_OnlinePaymentsSetupButton_InProgress;
                    break;
            }

            return stringValue;
        }

        public string GetOnlinePaymentLinkText()
        {
            return OnlinePaymentRegistrationStatus is OnlinePaymentsRegistrationStatus.NotRegistered
                or OnlinePaymentsRegistrationStatus.SetupInProgress ?  Languages.PaymentOptionsDialog_Add_Payment_Options : "Edit options";
        }
        
        /// <summary>
        /// Tracked per data file: the message setting is keyed by the company licence's data file
        /// GUID, and any non-empty stored value counts as a response. Without a GUID it reports
        /// false.
        /// </summary>
        private bool HasRespondedToPartialPaymentFeedback
        {
            get
            {
                var dataFileGuid = _context.CompanyLicence?.DataFileGuid;
                if (!dataFileGuid.HasValue)
                    return false;
                var feedbackMessageFlagValue = UserSettingsStorageHelper.GetShowMessageStringSetting(
                    MessageOptionType.PartialOnlinePaymentFeedbackMessage, dataFileGuid.ToString());
                return !string.IsNullOrEmpty(feedbackMessageFlagValue);
            }
        }
        
        /// <summary>
        /// Shown only in Australia, for a sale event that would show online payment, and only until
        /// the user has responded for this data file.
        /// </summary>
        public bool ShowPartialOnlinePaymentFakeDoor()
        {
            return _context.ComplianceRegion == ComplianceRegion.Australia && !ShouldHideOnlinePayment() && !HasRespondedToPartialPaymentFeedback;
        }
    }
}
