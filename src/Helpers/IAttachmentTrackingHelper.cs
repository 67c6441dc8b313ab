/*
 * Records attachment events for one transaction, which is identified by its guid string. It also
 * exposes a telemetry tracker and an attachments tracker. Most tracking calls carry the file size
 * in KB and the file type as strings. Opening the window and a failed auto-attach pass only the
 * guid.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry;

namespace VALNEVIK.Huxley.UI.Controllers.Helpers
{
    public interface IAttachmentTrackingHelper
    {
        ITelemetryTracker TelemetryTracker { get; }

        IAttachmentsTracker AttachmentsTracker { get; }

        void TrackOpenAttachmentWindow(string transactionGuid);

        void TrackAddAttachment(string fileSizeInKb, string fileType, string transactionGuid);

        void TrackAttachmentAutoAttached(string fileSizeInKb, string fileType, string transactionGuid);

        void TrackAutoAttachedDocumentsRemoved(string fileSizeInKb, string fileType, string transactionGuid);

        void TrackFailedAutoAttachedDocument(string transactionGuid);

        void TrackAttachmentsExceedSizeLimit(string fileSizeInKb, string fileType, string transactionGuid);

        void TrackRemoveAttachment(string fileSizeInKb, string fileType, string transactionGuid);

        /// <summary>
        /// A failed attach is described by its NewDocumentState instead of by size and type.
        /// </summary>
        void TrackFailedToAttachDocument(NewDocumentState invalidState, string transactionGuid);
	}
}
