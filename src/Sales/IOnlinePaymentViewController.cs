/*
 * Declares the online payment part of the sales form. The controller raises eight EventHandler
 * events to show, hide or refresh panels. The view queries bool methods for what to show and
 * string methods for label and button text.
 */
using System;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
	public interface IOnlinePaymentViewController
	{
		event EventHandler HideAllOnlinePaymentHandler;
		event EventHandler ShowOnlinePaymentHandler;
		event EventHandler RefreshOnlinePaymentHandler;
		event EventHandler HideSurchargeHandler;
		event EventHandler ShowSurchargeEnabledHandler;
		event EventHandler ShowSurchargeDisabledHandler;
		event EventHandler ShowPaymentOptionHandler;
		event EventHandler HidePaymentOptionsHandler;

		bool ShouldHideOnlinePayment();
		void RenderOnlinePaymentSettings();
		/// <summary>
		/// The surcharge panel depends on whether online payment is enabled, passed in as the
		/// argument.
		/// </summary>
		void RenderSurchargePanel(bool isOnlinePaymentEnabled);
		bool ShouldShowOnlinePaymentCheckBox();
		bool ShouldShowOnlinePaymentSetup();
		bool ShouldShowOnlinePaymentSetupToolTips();
		bool ShouldShowPaymentOptionSettings();
		bool ShowCardsAndWalletLogo();
		bool ShowBPayLogo();
		bool ShouldShowOnlinePaymentFeesLabel();
		/// <summary>
		/// Works with ShouldShowOnlinePaymentFeesLabel, which decides whether this text is shown.
		/// </summary>
		string GetOnlinePaymentFeesLabelText();
		string GetOnlinePaymentLinkText();
		string GetSetupButtonText();
		bool ShowPartialOnlinePaymentFakeDoor();
	}
}
