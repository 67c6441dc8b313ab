namespace VALNEVIK.Huxley.UI.API.Base
{
    /// <summary>Messages the user can ask not to be shown again, or whose showing is counted.</summary>
    public enum MessageOptionType
    {
        AllowInvoiceFeedback,
        EmailPrintPreview,
        Expired,
        IsNewToInvoices,
        NoDefaultSuperFundInviteReminder,
        NonExpired,
        NonExpiredOipSubmitted,
        PartialOnlinePaymentFeedbackMessage,
        PaymentScheduleFeedbackEmailCount,
        PaymentScheduleFeedbackModalShown,
        ShowPaymentSchedulesAnnouncement,
        T2pOnboarding
    }
}
