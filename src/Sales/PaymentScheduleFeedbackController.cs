/*
 * Tracks, for each company file, how many part-payment emails were sent and whether the payment
 * schedule feedback prompt has been shown, and supports the feedback form behind that prompt. The
 * state store acts only on Australian online files that have a licence. It keeps the count and the
 * flag in user settings, keyed by the data file GUID, and mirrors them in the session store, which
 * it reads first. Callers record sends until the count reaches 2, after which a single claim of
 * the prompt succeeds. The controller checks both rating scores and reports display and submit
 * events to telemetry, swallowing any telemetry error.
 */
using System;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using VALNEVIK.Huxley.UI.Model.Facades.Events;

namespace VALNEVIK.Huxley.UI.Controllers.Sales
{
    /// <summary>
    /// Immutable snapshot of the count and the shown flag; each update replaces the whole object.
    /// </summary>
    public class PaymentScheduleFeedbackRuntimeState
    {
        public PaymentScheduleFeedbackRuntimeState(
            int latestPartPaymentEmailCount,
            bool hasShown)
        {
            LatestPartPaymentEmailCount = latestPartPaymentEmailCount;
            HasShown = hasShown;
        }

        public int LatestPartPaymentEmailCount { get; }
        public bool HasShown { get; }
    }

    public class PaymentScheduleFeedbackStateStore : IPaymentScheduleFeedbackStateStore
    {
        private readonly IUIContext _context;

        public PaymentScheduleFeedbackStateStore(IUIContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        /// <summary>
        /// Both conditions are required. In any other region, or for a file that is not online, the
        /// public methods below return early and write nothing.
        /// </summary>
        public bool IsEnabledForCurrentCompanyFile()
        {
            return _context.ComplianceRegion == ComplianceRegion.Australia
                && _context.IsOnlineFile;
        }

        /// <summary>
        /// Returns the count after this send. For example, a stored count of 0 becomes 1 and is
        /// saved, and 1 becomes 2. At 2, or once the prompt has been shown, the count is returned
        /// unchanged and nothing is written. Returns 0 when the feature is off or there is no
        /// licence.
        /// </summary>
        public int RecordPartPaymentEmailSent()
        {
            var companyFileIdentification = GetCompanyFileIdentification();
            if (!IsEnabledForCurrentCompanyFile() || string.IsNullOrWhiteSpace(companyFileIdentification))
            {
                return 0;
            }

            var state = GetOrHydrateRuntimeState(companyFileIdentification);
            if (state.HasShown || state.LatestPartPaymentEmailCount >= 2)
            {
                return state.LatestPartPaymentEmailCount;
            }

            var newValue = state.LatestPartPaymentEmailCount + 1;
            SaveState(
                companyFileIdentification,
                new PaymentScheduleFeedbackRuntimeState(newValue, state.HasShown));

            return newValue;
        }

        /// <summary>
        /// Succeeds at most once per stored state. It needs at least 2 recorded sends and a prompt
        /// not yet shown, then saves the shown flag so later calls return false.
        /// </summary>
        public bool TryClaimPaymentScheduleFeedbackPrompt()
        {
            var companyFileIdentification = GetCompanyFileIdentification();
            if (!IsEnabledForCurrentCompanyFile() || string.IsNullOrWhiteSpace(companyFileIdentification))
            {
                return false;
            }

            var state = GetOrHydrateRuntimeState(companyFileIdentification);
            if (state.LatestPartPaymentEmailCount < 2 || state.HasShown)
            {
                return false;
            }

            SaveState(
                companyFileIdentification,
                new PaymentScheduleFeedbackRuntimeState(state.LatestPartPaymentEmailCount, true));

            return true;
        }

        /// <summary>
        /// A cached session object is returned as it is. Only when the session holds none are the
        /// count and flag read from user settings, and that result is then cached for later calls.
        /// </summary>
        private PaymentScheduleFeedbackRuntimeState GetOrHydrateRuntimeState(string companyFileIdentification)
        {
            var existing = _context.SessionStore.Get<PaymentScheduleFeedbackRuntimeState>(StoreKeys.PaymentScheduleFeedbackState);
            if (existing != null)
            {
                return existing;
            }

            var state = new PaymentScheduleFeedbackRuntimeState(
                UserSettingsStorageHelper.GetShowMessageIntSetting(
                    MessageOptionType.PaymentScheduleFeedbackEmailCount,
                    companyFileIdentification),
                UserSettingsStorageHelper.GetShowMessageSetting(
                    MessageOptionType.PaymentScheduleFeedbackModalShown,
                    companyFileIdentification));

            SaveRuntimeState(state);
            return state;
        }

        /// <summary>
        /// Writes to user settings first, then refreshes the session copy so the two agree. The
        /// shown flag is written only when it is true, so this method never clears it.
        /// </summary>
        private void SaveState(string companyFileIdentification, PaymentScheduleFeedbackRuntimeState state)
        {
            if (string.IsNullOrWhiteSpace(companyFileIdentification) || state == null)
            {
                return;
            }

            UserSettingsStorageHelper.SetShowMessageSetting(
                MessageOptionType.PaymentScheduleFeedbackEmailCount,
                companyFileIdentification,
                state.LatestPartPaymentEmailCount);

            if (state.HasShown)
            {
                UserSettingsStorageHelper.SetShowMessageSetting(
                    MessageOptionType.PaymentScheduleFeedbackModalShown,
                    companyFileIdentification);
            }

            SaveRuntimeState(state);
        }

        /// <summary>
        /// A null state removes the cached entry instead of storing null.
        /// </summary>
        private void SaveRuntimeState(PaymentScheduleFeedbackRuntimeState state)
        {
            if (state == null)
            {
                _context.SessionStore.ClearKey(StoreKeys.PaymentScheduleFeedbackState);
                return;
            }

            _context.SessionStore.SetObject(StoreKeys.PaymentScheduleFeedbackState, state);
        }

        /// <summary>
        /// Returns null when no licence is loaded, which callers treat the same as the feature
        /// being off.
        /// </summary>
        private string GetCompanyFileIdentification()
        {
            var licence = _context.CompanyLicence;
            return licence == null ? null : licence.DataFileGuid.ToString();
        }

    }

    public class PaymentScheduleFeedbackController : BaseControllerBusinessObject<PaymentScheduleFeedbackResponse, UIPaymentScheduleFeedbackResponse>
    {
        private const string MissingRatingsMessage = "Please answer both rating questions before submitting.";

        private ITelemetryTracker _telemetryTracker;

        /// <summary>
        /// Created on first use and reused for the rest of the controller's lifetime.
        /// </summary>
        private ITelemetryTracker TelemetryTracker => _telemetryTracker ??= 
            new TelemetryTracker(Context?.CloudContext?.HuxleyVersion, isTelemetryEnabled: Context.Config.IsTelemetryEnabled);

        public override PaymentScheduleFeedbackResponse GetNewItem()
        {
            return new PaymentScheduleFeedbackResponse();
        }

        public override PaymentScheduleFeedbackResponse GetDataObject()
        {
            return new PaymentScheduleFeedbackResponse();
        }

        /// <summary>
        /// Returns false with a null message when no record is bound. Returns false with the
        /// missing-ratings message when either score is unset. Comments are optional.
        /// </summary>
        public bool ValidateFeedback(out string validationMessage)
        {
            validationMessage = null;

            var businessObject = DataRecord?.BusinessObject;
            if (businessObject == null)
            {
                return false;
            }

            if (!businessObject.EaseOfUseScore.HasValue || !businessObject.FunctionalityScore.HasValue)
            {
                validationMessage = MissingRatingsMessage;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends nothing unless both scores are set, and swallows any exception so telemetry
        /// failures never reach the caller.
        /// </summary>
        public void TrackSubmitFeedback()
        {
            try
            {
                var businessObject = DataRecord?.BusinessObject;
                if (businessObject?.EaseOfUseScore == null || businessObject.FunctionalityScore == null)
                {
                    return;
                }

                TelemetryTracker.TrackPaymentScheduleFeedback(
                    false,
                    businessObject.EaseOfUseScore.Value,
                    businessObject.FunctionalityScore.Value,
                    businessObject.Comments);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reports the display by passing true as the first argument, where the submit path passes
        /// false. Errors are swallowed here as well.
        /// </summary>
        public void TrackDisplayFeedbackModal()
        {
            try
            {
                TelemetryTracker.TrackPaymentScheduleFeedback(true);
            }
            catch (Exception)
            {
            }
        }
    }
}
