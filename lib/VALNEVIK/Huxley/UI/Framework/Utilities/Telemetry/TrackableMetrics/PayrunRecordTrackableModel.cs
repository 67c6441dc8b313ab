using System;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics
{
    /// <summary>A recorded pay run: the company file and the user.</summary>
    public class PayrunRecordTrackableModel
    {
        public Guid? CompanyDataFileId { get; set; }
        public Guid? UserId { get; set; }
    }
}
