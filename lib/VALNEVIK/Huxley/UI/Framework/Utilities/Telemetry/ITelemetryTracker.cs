/*
 * Central telemetry sink. Track and Send accept a built Trackable, and CreateCollection starts a
 * collection from a UI context. The remaining methods are typed helpers for particular features
 * that take models, enums or scores.
 */
using System.Collections.Generic;
using VALNEVIK.Hubble.SDK.Models;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry
{
    /// <summary>Records the telemetry events of screens.</summary>
    public interface ITelemetryTracker
    {
        TrackableMetricsCollection CreateCollection(IUIContext context);
        void Send(Trackable trackable);
        void TrackLendingHubFeatures(TrackableMetricValue.LendingHubAction action);
        void TrackSecureInvoicing(SecureInvoicingTrackableModel model);
        void TrackPartialPaymentFakeDoor(PartialPaymentFakeDoorAction action, PartialPaymentFakeDoorTrackableModel model);
        void TrackSecureInvoicingDoNotAskAgain(System.DateTime? gracePeriodEndDate, string window);
        void Track(Trackable trackable);
        void TrackChangeBackupReminderPreference(bool promptForBackupOnClose);
        /// <summary>
        /// The scores and comments are optional, so a display-only event can pass just isDisplayed.
        /// </summary>
        void TrackPaymentScheduleFeedback(bool isDisplayed, int? easeOfUseScore = null, int? functionalityScore = null, string comments = null);
        void TrackInvoicePayment(TrackableMetrics.InvoicePaymentTrackableModel model);
        void TrackWizardProgress(string feature, TrackableMetricValue.WizardPage page, TrackableMetricValue.WizardAction action);
        void TrackPayRunRecored(TrackableMetrics.PayrunRecordTrackableModel model);
        /// <summary>
        /// report maps names to counts. The serial number is passed already hashed, not raw.
        /// </summary>
        void TrackUpgradeAssistantProgress(UpgradeAssistantMode mode, UpgradeAssistantStatus status, IDictionary<string, int> report, string hashedSerialNumber, int cfid);
        /// <summary>
        /// durationInMilliseconds is optional and nullable, for actions that have no measured time.
        /// </summary>
        void TrackTransaction(TrackableMetricValue.TransactionAction action, IDictionary<string, string> properties, long? durationInMilliseconds = null);
    }
}
