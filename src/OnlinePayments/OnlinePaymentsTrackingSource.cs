
/*
 * Groups fixed camelCase string identifiers as compile-time constants, read through the type name.
 * The value, not the member name, is what callers pass on.
 */
namespace VALNEVIK.Huxley.UI.Controllers.OnlinePayments
{
	public  class OnlinePaymentsTrackingSource
	{
		public const string CommandCentre = "commandCentre";
		public const string EmailWizard = "emailWizard";
		public const string Invoice = "invoice";
		/// <summary>
		/// The value differs from the member name here ("recurringTransaction"), and on Preferences
		/// ("settings"), so code matching on strings must use these values.
		/// </summary>
		public const string RecurringInvoice = "recurringTransaction";
		public const string Preferences = "settings";
		public const string SmsModal = "smsModal";
		public const string CommandCentreSecureInvoicingModal = "commandCentreSecureInvoicingModal";
		public const string EmailBulkInvoicesSecureInvoicingModal = "emailBulkInvoicesSecureInvoicingModal";
		public const string EmailSingleInvoiceSecureInvoicingModal = "emailSingleInvoiceSecureInvoicingModal";
        public const string ViewOnlineInvoice = "viewOnlineInvoice";
        public const string SalesRegisterSecureInvoicingBanner = "salesRegisterSecureInvoicingBanner";
        public const string RecurringSalesList = "recurringSalesList";
	    public const string AddPaymentSchedulesModal = "addPaymentSchedulesModal";
        public const string CommandCentreTapToPayOnboardingModal = "commandCentreTapToPayOnboardingModal";
	}
}
