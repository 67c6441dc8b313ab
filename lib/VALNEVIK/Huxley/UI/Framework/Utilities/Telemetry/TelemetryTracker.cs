/*
 * Builds telemetry events for the screens and passes them to TelemetrySink, but only when the
 * tracker was created with telemetry enabled; when it is off, every method still builds its event
 * and Send then drops it. Most methods start from Observations(), a fresh dictionary holding the
 * version under "HuxleyVersion", add their own keys and call Send directly.
 * TrackPartialPaymentFakeDoor and TrackTransaction go through Track instead, which stamps the
 * version under "HUXLEY_VERSION", so those events carry it under a different key. CreateCollection
 * gives callers a starting collection with the version and the context's compliance region.
 */
using System.Collections.Generic;
using VALNEVIK.Hubble.SDK.Models;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry
{
    /// <summary>Tags events with the program's version and the file's region, and records them only when telemetry is on.</summary>
    public class TelemetryTracker : ITelemetryTracker
    {
        private readonly string _huxleyVersion;
        /// <summary>
        /// Fixed for the tracker's life: Send reads it on every call, so switching telemetry on or
        /// off needs a new tracker.
        /// </summary>
        private readonly bool _isTelemetryEnabled;

        public TelemetryTracker(string huxleyVersion, bool isTelemetryEnabled)
        {
            _huxleyVersion = huxleyVersion;
            _isTelemetryEnabled = isTelemetryEnabled;
        }

        /// <summary>
        /// Each call returns a new collection seeded with the version and the compliance region's
        /// enum name as text.
        /// </summary>
        public TrackableMetricsCollection CreateCollection(IUIContext context)
        {
            var collection = new TrackableMetricsCollection();
            collection.Observations["HuxleyVersion"] = _huxleyVersion;
            collection.Observations["ComplianceRegion"] = context.ComplianceRegion.ToString();
            return collection;
        }

        public void Send(Trackable trackable)
        {
            // This is the only gate, since every Track... method ends here; when the flag is false
            // nothing reaches the sink.
            if (_isTelemetryEnabled)
            {
                TelemetrySink.Track(trackable);
            }
        }

        public void TrackLendingHubFeatures(TrackableMetricValue.LendingHubAction action)
        {
            Send(new Trackable("LendingHub", action.ToString(), Observations()));
        }

        public void TrackSecureInvoicing(SecureInvoicingTrackableModel model)
        {
            var observations = Observations();
            // A null model field is stored as a null value under its key rather than leaving the
            // key out; the date uses the round-trip "o" (ISO 8601) format, which does not depend
            // on the user's culture.
            observations["EmailMethod"] = model.EmailMethod?.ToString();
            observations["ActionStatus"] = model.ActionStatus?.ToString();
            observations["GracePeriodEndDate"] = model.GracePeriodEndDate?.ToString("o");
            observations["InvoiceId"] = model.InvoiceId?.ToString();
            observations["FeatureId"] = model.FeatureId;
            Send(new Trackable("SecureInvoicing", model.FeatureReference, observations));
        }

        public void TrackPartialPaymentFakeDoor(PartialPaymentFakeDoorAction action, PartialPaymentFakeDoorTrackableModel model)
        {
            // Builds its own dictionary without the "HuxleyVersion" key and goes through Track, so
            // the event carries the version only as "HUXLEY_VERSION".
            Track(new Trackable("PartialPaymentFakeDoor", action.ToString(), new Dictionary<string, string>
            {
                ["MerchantHasOp"] = model.MerchantHasOp.ToString(),
                ["PartPaymentOptionIndex"] = model.PartPaymentOptionIndex?.ToString(),
                ["PartPaymentOptionContent"] = model.PartPaymentOptionContent,
                ["CommentsText"] = model.CommentsText
            }));
        }

        public void TrackSecureInvoicingDoNotAskAgain(System.DateTime? gracePeriodEndDate, string window)
        {
            var observations = Observations();
            observations["GracePeriodEndDate"] = gracePeriodEndDate?.ToString("o");
            Send(new Trackable("SecureInvoicingDoNotAskAgain", window, observations));
        }

        private System.Collections.Generic.Dictionary<string, string> Observations()
        {
            // A new dictionary per event, so keys one event adds never show up in another.
            return new System.Collections.Generic.Dictionary<string, string> { { "HuxleyVersion", _huxleyVersion } };
        }

        public void Track(Trackable trackable)
        {
            // Overwrites any "HUXLEY_VERSION" already in the event, then leaves the enabled check
            // to Send.
            trackable.Observations["HUXLEY_VERSION"] = _huxleyVersion;
            Send(trackable);
        }

        public void TrackChangeBackupReminderPreference(bool promptForBackupOnClose)
        {
            var observations = Observations();
            observations["PromptForDataBackupOnClose"] = promptForBackupOnClose.ToString();
            Send(new Trackable("BackupReminder", "PreferenceChanged", observations));
        }

        /// <summary>The payment schedule feedback window shown, or the ratings and comments given in it.</summary>
        public void TrackPaymentScheduleFeedback(bool isDisplayed, int? easeOfUseScore = null, int? functionalityScore = null, string comments = null)
        {
            var observations = Observations();
            observations["EaseOfUseScore"] = easeOfUseScore?.ToString();
            observations["FunctionalityScore"] = functionalityScore?.ToString();
            observations["Comments"] = comments;
            // isDisplayed picks the action: true records "Displayed", false records "Submitted"
            // with the scores, and a missing score is stored as null.
            Send(new Trackable("PaymentScheduleFeedback", isDisplayed ? "Displayed" : "Submitted", observations));
        }

        /// <summary>A payment with the invoices it paid: each invoice's amount and the discount given when it was paid in full.</summary>
        public void TrackInvoicePayment(TrackableMetrics.InvoicePaymentTrackableModel model)
        {
            var observations = Observations();
            observations["TransactionId"] = model.TransactionId?.ToString();
            observations["TransactionUid"] = model.TransactionUid?.ToString();
            // Invariant culture keeps the decimal point fixed whatever the user's locale, so
            // 1234.50 is recorded as "1234.50" and never "1234,50".
            observations["Amount"] = model.Amount.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Each linked line is keyed by its position, so two lines give "Invoice0" and
            // "Invoice1", each holding "id;applied;discount" such as "57;200.00;10.00"; with no
            // lines there are no Invoice keys.
            for (var i = 0; i < model.LinkedTransactions.Count; i++)
            {
                var line = model.LinkedTransactions[i];
                observations["Invoice" + i] = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0};{1};{2}", line.TransactionId, line.AppliedAmount, line.DiscountAmount);
            }
            Send(new Trackable("InvoicePayment", "Saved", observations));
        }

        public void TrackWizardProgress(string feature, TrackableMetricValue.WizardPage page, TrackableMetricValue.WizardAction action)
        {
            var observations = Observations();
            observations["Page"] = page.ToString();
            observations["Action"] = action.ToString();
            Send(new Trackable("Wizard", feature, observations));
        }

        /// <summary>A pay run recorded, in which company file and by whom.</summary>
        public void TrackPayRunRecored(TrackableMetrics.PayrunRecordTrackableModel model)
        {
            var observations = Observations();
            observations["CompanyDataFileId"] = model.CompanyDataFileId?.ToString();
            observations["UserId"] = model.UserId?.ToString();
            Send(new Trackable("PayRun", "Recorded", observations));
        }

        /// <summary>An older file checked for upgrading: where to, whether it passed, the scan's counts, its hashed serial number and file id.</summary>
        public void TrackUpgradeAssistantProgress(UpgradeAssistantMode mode, UpgradeAssistantStatus status, IDictionary<string, int> report, string hashedSerialNumber, int cfid)
        {
            var observations = Observations();
            observations["Mode"] = mode.ToString();
            observations["SerialNumber"] = hashedSerialNumber;
            observations["CfId"] = cfid.ToString();
            // The report's counts are written last, so a report key equal to Mode, SerialNumber,
            // CfId or HuxleyVersion replaces the value set above.
            foreach (var item in report)
            {
                observations[item.Key] = item.Value.ToString();
            }
            Send(new Trackable("UpgradeAssistant", status.ToString(), observations));
        }

        /// <summary>Tracks a transaction action, with how long it took when that is known.</summary>
        public void TrackTransaction(TrackableMetricValue.TransactionAction action, IDictionary<string, string> properties, long? durationInMilliseconds = null)
        {
            // The caller's dictionary is copied before the duration is added, so their own
            // dictionary does not gain the key; a duration of 1500 is recorded as "1500".
            if (durationInMilliseconds.HasValue)
            {
                properties = new Dictionary<string, string>(properties) { ["DurationInMilliseconds"] = durationInMilliseconds.Value.ToString() };
            }
            // Goes through Track rather than Send, so the version is added under "HUXLEY_VERSION".
            Track(new Trackable("Transaction", action.ToString(), properties));
        }
    }
}
