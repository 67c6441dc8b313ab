/*
 * Records attachment-related telemetry for a controller. Each Track method builds a metric
 * collection and sends it under a fixed event name through AttachmentsTracker. The collection
 * holds the transaction type, which is read fresh from the supplied delegate at call time, plus
 * values specific to the event. The trackers come from two static, lazily built factory delegates.
 * The attachments tracker wraps a telemetry tracker built from the controller's cloud context
 * version and its telemetry-enabled config flag.
 */
using System;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.API.Framework.Utilities.Telemetry.Extensions;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;
using VALNEVIK.Huxley.Utilities.ServiceContext;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public class AttachmentTrackingHelper<TController> : IAttachmentTrackingHelper
        where TController : BaseController
    {
        private readonly TController _controller;
        private readonly Func<string> _getTransactionType;

        /// <summary>
        /// Lazy only defers building the factory delegate; invoking it constructs a new
        /// TelemetryTracker every time. Because this is a static field of a generic class, one copy
        /// exists per TController type.
        /// </summary>
        private static readonly Lazy<Func<TController, ITelemetryTracker>> _telemetryTrackerProvider =
            new Lazy<Func<TController, ITelemetryTracker>>(() => {
                return controller =>
                    new TelemetryTracker(((IServiceContext) controller.Context.CloudContext).HuxleyVersion,
                        controller.Context.Config.IsTelemetryEnabled);
            });
        /// <summary>
        /// Reuses the telemetry factory above, so each attachments tracker gets its own fresh
        /// telemetry tracker built from the same controller.
        /// </summary>
        private static readonly Lazy<Func<TController, IAttachmentsTracker>> _attachmentsTrackerProvider =
            new Lazy<Func<TController, IAttachmentsTracker>>(() => { 
                return controller => new AttachmentsTracker(_telemetryTrackerProvider.Value.Invoke(controller)); 
            });

        /// <summary>
        /// Both arguments are required; a null one throws ArgumentNullException here rather than on
        /// the first tracked event.
        /// </summary>
        public AttachmentTrackingHelper(TController controller, Func<string> getTransactionType)
        {
            _controller = controller ?? throw new ArgumentNullException(nameof(controller));
            _getTransactionType = getTransactionType ?? throw new ArgumentNullException(nameof(getTransactionType));
        }

        /// <summary>
        /// Each read of either property creates new tracker objects; nothing is cached between
        /// calls.
        /// </summary>
        public ITelemetryTracker TelemetryTracker => _telemetryTrackerProvider.Value.Invoke(_controller);
        public IAttachmentsTracker AttachmentsTracker => _attachmentsTrackerProvider.Value.Invoke(_controller);

        public void TrackOpenAttachmentWindow(string transactionGuid)
        {
           // The transaction GUID is sent as given; no formatting or validation happens here.
           var metricToTrack =new TrackableMetricsCollection()
                .Include("TRANSACTION_TYPE", _getTransactionType())
                .Include("TRANSACTION_UID", transactionGuid);

            // The event name is passed separately; the metrics collection carries only the
            // key/value pairs.
            AttachmentsTracker.Track(metricToTrack, "OpenAttachmentsWindow");
        }

        public void TrackAddAttachment(string fileSizeInKb, string fileType, string transactionGuid)
        {
            // File size arrives already formatted as a string in kilobytes, so the caller decides
            // rounding. The auto-attach, removal and size-limit events below use the same four
            // keys and differ only in the event name.
            var metricToTrack =new TrackableMetricsCollection()
                .Include("TRANSACTION_TYPE", _getTransactionType())
                .Include("FILE_SIZE_IN_KB", fileSizeInKb)
                .Include("FILE_TYPE", fileType)
                .Include("TRANSACTION_UID", transactionGuid);

            AttachmentsTracker.Track(metricToTrack, "AddAttachment");
        }

        public void TrackAttachmentAutoAttached(string fileSizeInKb, string fileType, string transactionGuid)
        {
            var metricToTrack =new TrackableMetricsCollection()
                .Include("TRANSACTION_TYPE", _getTransactionType())
                .Include("FILE_SIZE_IN_KB", fileSizeInKb)
                .Include("FILE_TYPE", fileType)
                .Include("TRANSACTION_UID", transactionGuid);

            AttachmentsTracker.Track(metricToTrack, "AttachmentAutoAttached");
        }

        public void TrackAutoAttachedDocumentsRemoved(string fileSizeInKb, string fileType, string transactionGuid)
        {
            var metricToTrack =new TrackableMetricsCollection()
                .Include("TRANSACTION_TYPE", _getTransactionType())
                .Include("FILE_SIZE_IN_KB", fileSizeInKb)
                .Include("FILE_TYPE", fileType)
                .Include("TRANSACTION_UID", transactionGuid);

            AttachmentsTracker.Track(metricToTrack, "AutoAttachedDocumentsRemoved");
        }

        public void TrackFailedAutoAttachedDocument(string transactionGuid)
        {
            // The failure reason here is a fixed text, unlike TrackFailedToAttachDocument, which
            // sends an enum member name.
            var metricToTrack =new TrackableMetricsCollection()
                .Include("TRANSACTION_TYPE", _getTransactionType())
                .Include("FAILURE_REASON", "FailedAutoAttachDocument")
                .Include("TRANSACTION_UID", transactionGuid);

            AttachmentsTracker.Track(metricToTrack, "AutoAttachFailure");
        }

        public void TrackAttachmentsExceedSizeLimit(string fileSizeInKb, string fileType, string transactionGuid)
        {
            var metricToTrack =new TrackableMetricsCollection()
                .Include("TRANSACTION_TYPE", _getTransactionType())
                .Include("FILE_SIZE_IN_KB", fileSizeInKb)
                .Include("FILE_TYPE", fileType)
                .Include("TRANSACTION_UID", transactionGuid);

            AttachmentsTracker.Track(metricToTrack, "AttachmentsExceedSizeLimit");
        }

        public void TrackRemoveAttachment(string fileSizeInKb, string fileType, string transactionGuid)
        {
            var metricToTrack =new TrackableMetricsCollection()
                .Include("TRANSACTION_TYPE", _getTransactionType())
                .Include("FILE_SIZE_IN_KB", fileSizeInKb)
                .Include("FILE_TYPE", fileType)
                .Include("TRANSACTION_UID", transactionGuid);

            AttachmentsTracker.Track(metricToTrack, "RemoveAttachment");   
        }

        public void TrackFailedToAttachDocument(NewDocumentState invalidState, string transactionGuid)
        {
            // ToString on the enum yields the member name, so the FAILURE_REASON value changes if
            // a NewDocumentState member is renamed.
            var metricToTrack = new TrackableMetricsCollection()
                .Include("TRANSACTION_TYPE", _getTransactionType())
                .Include("FAILURE_REASON", invalidState.ToString())
                .Include("TRANSACTION_UID", transactionGuid);

            AttachmentsTracker.Track(metricToTrack, "InvalidDocument");
        }
    }
}
