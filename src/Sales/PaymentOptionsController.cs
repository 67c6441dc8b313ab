/*
 * Drives a payment-options editor. On initialization it copies the online-payment, BPay and
 * surcharge settings from the passed PaymentOptions into DataRecord. The view then calls
 * ShowCorrectBPayControl and ShowCorrectSurchargeSettingControl with the current online-payment
 * state. Those methods pick which show, hide, enable or disable event to raise from the
 * online-payments and surcharging registration statuses, and each one raises the matching warning
 * event afterwards. Hiding or disabling BPay clears CanApplyBPay, while showing BPay or the
 * surcharge panel may overwrite DataRecord with merchant defaults, but only while the
 * checked-changed counter is exactly 1 in Add mode.
 */
using System;
using VALNEVIK.Huxley.API.Enums.OnlinePayments;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	public class PaymentOptionsController : BaseControllerBusinessObject<PaymentOptions, UIPaymentOptions>
	{
		public event EventHandler DisableBPayCheckBoxHandler;

		public event EventHandler EnableBPayCheckBoxHandler;

		public event EventHandler HideBPayCheckBoxHandler;

		public event EventHandler ShowSurchargeSettingPanelHandler;

		public event EventHandler HideSurchargeSettingPanelHandler;
		
		public event EventHandler ShowSurchargeWarningHandler;

		public event EventHandler ShowBPayWarningHandler;
		
		private PaymentOptions _paymentOptions;

		/// <summary>
		/// Counts calls to UpdateOnlinePaymentMethodCheckedChangedTimes; merchant defaults are
		/// applied only while it equals exactly 1, so later toggles do not reapply them.
		/// </summary>
		private int _onlinePaymentMethodCheckedChangedTimes;

		private ISecureInvoicingHelper _secureInvoicingHelper;

		private IRbaSurchargeRemovalHelper _rbaSurchargeRemovalHelper;

		public PaymentOptions OriginalPaymentOptions { get; private set; }
		
		public bool IsInEditTemplateMode { get; private set; }

		/// <summary>
		/// Created lazily from Context on first access and reused afterwards.
		/// </summary>
		public ISecureInvoicingHelper SecureInvoicingHelper => _secureInvoicingHelper ?? (_secureInvoicingHelper = new SecureInvoicingHelper(Context));

		public IRbaSurchargeRemovalHelper RbaSurchargeRemovalHelper => _rbaSurchargeRemovalHelper ?? (_rbaSurchargeRemovalHelper = new RbaSurchargeRemovalHelper(Context));

		public bool ShowNewtoInvoicePanel => SecureInvoicingHelper.IsNewToInvoices();

		protected override void OnAfterInitializedController()
		{
			base.OnAfterInitializedController();

			// Parameter 1 is the edit-template flag and parameter 0 the source options;
			// OriginalPaymentOptions keeps that object while DataRecord receives its three
			// settings.
			IsInEditTemplateMode = EntInfo.GetParameter<bool>(1);	

			var paymentOptions = EntInfo.GetParameter<PaymentOptions>(0);

			OriginalPaymentOptions = paymentOptions;

			DataRecord.OnlinePaymentMethod = paymentOptions.OnlinePaymentMethod;
			DataRecord.CanApplyBPay = paymentOptions.CanApplyBPay;
			// PaymentSurchargeApplyTo is the inverse of CanApplySurcharge with null treated as
			// true: null or true gives 0, false gives 1.
			DataRecord.PaymentSurchargeApplyTo = !paymentOptions.CanApplySurcharge.GetValueOrDefault(true) ? 1 : 0;
		}

		public bool CanShowBPay()
		{
			// BPay is offered while online payments are Registered or Deactivated; any other
			// status hides it.
			return Context.OnlineRegistration.OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.Registered
			       || Context.OnlineRegistration.OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.Deactivated;
		}

		public override PaymentOptions GetNewItem()
		{
			_paymentOptions = new PaymentOptions();
			return _paymentOptions;
		}

		public override PaymentOptions GetDataObject()
		{
			_paymentOptions = new PaymentOptions();
			return _paymentOptions;
		}

		public void ShowCorrectBPayControl(bool isOnlinePaymentEnabled)
		{
			// Every branch raises its visibility event first and then ShowBPayWarning, so the view
			// refreshes the warning whichever state applies.
			if (!CanShowBPay())
			{
				OnHideBPayCheckBox();
				OnShowBPayWarning();
				return;
			}

			if (isOnlinePaymentEnabled)
			{
				OnEnableBPayCheckBox();
				OnShowBPayWarning();
				return;
			}

			OnDisableBPayCheckBox();
			OnShowBPayWarning();
		}
		
		public void ShowCorrectSurchargeSettingControl(bool isOnlinePaymentEnabled)
		{
			if (ShouldShowSurchargeSetting(isOnlinePaymentEnabled))
			{
				OnShowSurchargeSettingPanel();
				OnShowSurchargeWarning();
			}
			else
			{
				OnHideSurchargeSettingPanel();
				OnShowSurchargeWarning();
			}
		}

		public bool ShouldShowSurchargeSetting(bool isOnlinePaymentEnabled)
		{
			// When surcharge removal is enabled the panel stays hidden, whatever the
			// online-payment or registration status.
			if (RbaSurchargeRemovalHelper.IsSurchargeRemovalEnabled())
			{
				return false;
			}

			var customerPaymentSurchargingRegistrationStatus = Context.CustomerPaymentSurchargingRegistrationStatus;
			return isOnlinePaymentEnabled &&
				  (customerPaymentSurchargingRegistrationStatus == CustomerPaymentSurchargingRegistrationStatus.Registered ||
				   customerPaymentSurchargingRegistrationStatus == CustomerPaymentSurchargingRegistrationStatus.Deactivated);
		}
		
		public bool ShouldShowSurchargeNewDescription() => RbaSurchargeRemovalHelper.IsSurchargeRemovalEnabled();

		public void UpdateOnlinePaymentMethodCheckedChangedTimes()
		{
			_onlinePaymentMethodCheckedChangedTimes = _onlinePaymentMethodCheckedChangedTimes + 1;
		}

		private bool ShouldSetOipSettingWithMerchantDefaultValue()
		{
			// All four conditions must hold: the first checked change, a new record in Add mode,
			// online payments Registered, and OipMerchantDefault false.
			return _onlinePaymentMethodCheckedChangedTimes == 1
				   && EntInfo.Mode == EditMode.Add
				   && Context.OnlineRegistration.OnlinePaymentsRegistrationStatus == OnlinePaymentsRegistrationStatus.Registered
				   && !Context.OnlineRegistration.OipMerchantDefault;
		}

		private void SetBPaySettingWithMerchantDefaultValue()
		{
			if (ShouldSetOipSettingWithMerchantDefaultValue())
			{
				DataRecord.CanApplyBPay = Context.OnlineRegistration.OipBpayMerchantDefault;
			}
		}

		private void SetSurchargeSettingWithMerchantDefaultValue()
		{
			if (ShouldSetOipSettingWithMerchantDefaultValue())
			{
				// Surcharge apply-to becomes 0 when customer surcharging is Registered and 1 for
				// any other status.
				DataRecord.PaymentSurchargeApplyTo = Context.CustomerPaymentSurchargingRegistrationStatus != CustomerPaymentSurchargingRegistrationStatus.Registered ? 1 : 0;
			}
		}
		
		private void OnShowSurchargeSettingPanel()
		{
			ShowSurchargeSettingPanelHandler?.Invoke(this, EventArgs.Empty);
			SetSurchargeSettingWithMerchantDefaultValue();
		}

		private void OnHideSurchargeSettingPanel()
		{
			HideSurchargeSettingPanelHandler?.Invoke(this, EventArgs.Empty);
		}
		
		private void OnEnableBPayCheckBox()
		{
			EnableBPayCheckBoxHandler?.Invoke(this, EventArgs.Empty);
			SetBPaySettingWithMerchantDefaultValue();
		}

		private void OnDisableBPayCheckBox()
		{
			DisableBPayCheckBoxHandler?.Invoke(this, EventArgs.Empty);
			// Clearing CanApplyBPay keeps a disabled checkbox from leaving BPay selected;
			// DataRecord is null-checked here, unlike the enabling path.
			if (DataRecord != null)
			{
				DataRecord.CanApplyBPay = false;
			}			
		}

		private void OnHideBPayCheckBox()
		{
			HideBPayCheckBoxHandler?.Invoke(this, EventArgs.Empty);
			if (DataRecord != null)
			{
				DataRecord.CanApplyBPay = false;
			}
		}

		private void OnShowSurchargeWarning()
		{
			ShowSurchargeWarningHandler?.Invoke(this, EventArgs.Empty);
		}

		private void OnShowBPayWarning()
		{
			ShowBPayWarningHandler?.Invoke(this, EventArgs.Empty);
		}
	}
}
