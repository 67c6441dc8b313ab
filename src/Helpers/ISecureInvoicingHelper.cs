/*
 * Gathers secure invoicing support: grace period checks, help and account links, redirects,
 * telemetry tracking, and message boxes that differ for front book, back book and new-to-invoices
 * accounts. The grace period queries return nullable values, so a caller must treat null as an
 * answer of its own, distinct from true, false or a day count.
 */
using VALNEVIK.Huxley.API.Entities.MerchantConfig;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using VALNEVIK.Huxley.UI.Framework.Utilities.XMessageBox;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface ISecureInvoicingHelper
    {
        IInvoiceControls InvoiceControls { get; }
        bool? IsAfterGracePeriodEndDate();
        bool? IsBeforeGracePeriodEndDate();
        int? RemainDaysToGracePeriodEndDate();
        string GetSecureInvoicingHelpLink();
        string GetPaymentSchedulesHelpLink();
        /// <summary>
        /// Returns an Action instead of redirecting at once, so the caller chooses when it runs.
        /// The id verification and my account redirects work the same way.
        /// </summary>
        Action RedirectToSecureInvoicingHelpPage();
        void RedirectToUpgradeToSecureInvoicing(string trackingSource);
        /// <summary>
        /// All tracking inputs except featureReference are nullable. featureId defaults to null
        /// here and in the Popeye variant, which also defaults invoiceId to null.
        /// </summary>
        void TrackingSecureInvoicing(EmailMethods? emailMethod, ActionStatus? actionStatus, DateTime? gracePeriodEndDate, string featureReference, Guid? invoiceId, string featureId = null);
        void TrackingSecuringInvoiceViaOutlook(ActionStatus? actionStatus, DateTime? gracePeriodEndDate, string featureReference, Guid? invoiceId, string featureId);
        void TrackingSecuringInvoiceViaPopeye(ActionStatus? actionStatus, DateTime? gracePeriodEndDate, string featureReference, Guid? invoiceId = null, string featureId = null);
        void TrackingSecureInvoicingDoNotAskAgain(string window);
        bool ShouldShowNoNeedToUpgradeMessageBox();
        bool ShouldShowSubmissionExpiredMessageBox();
        DialogResult ShowSecureInvoicingSubmissionExpiredMessageBox(string messageBoxTitle, string medium);
        string GetRemainDaysText();
        bool ShouldShowNoExpiredMessageBoxForOipSubmitted();
        List<BodyItem> GetSecureInvoicingMessageBoxBodyItemsForOipSubmitted(string trackingSource);
        string GetMyAccountUrl(string trackingSource);
        Action RedirectToIdVerificationPage(string trackingSource);
        Action RedirectToMyAccountPage(string trackingSource);
        void ShowSecureInvoicingMessageBoxForFrontBook(string messageBoxTitle, string messageBody, string trackingSource);
        bool IsFrontBook();
        bool IsBackBook();
        bool IsNewToInvoices();
        /// <summary>
        /// Returns the DialogResult of the shown box; the dialogResult parameter defaults to
        /// DialogResult.OK.
        /// </summary>
        DialogResult ShowUnableToDoSomeActionMessageBox(string messageBoxTitle, string messageBody,
            string trackingSource, DialogResult dialogResult = DialogResult.OK);
        void ShowSecureInvoicingExpiredMessageBoxForBackBook(string messageBoxTitle, string trackingSource);
        void ShowAddPaymentScheduleOnlinePaymentsRequiredDialog(string trackingSource);
        bool ShouldShowRestrictEmailBulkInvoicesMessageBoxForFrontBook();

        DialogResult ShowSecureInvoicingRestrictEmailBulkInvoicesMessageBoxForFrontBook();
    }
}
