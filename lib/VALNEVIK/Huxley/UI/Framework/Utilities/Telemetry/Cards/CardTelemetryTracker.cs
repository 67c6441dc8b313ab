/*
 * Sends card telemetry through a given tracker, or through one built from the UI context. Each
 * event records the card's ID and UID under the Cards group.
 */
using System;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Framework.Utilities.Telemetry.Extensions;
using VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.Cards
{
    public class CardTelemetryTracker : ICardTelemetryTracker
    {
        private readonly ITelemetryTracker _tracker;

        /// <summary>With no tracker given, events go to the session's own, sent only when telemetry is on.</summary>
        public CardTelemetryTracker(IUIContext context, ITelemetryTracker tracker)
        {
            // Null-conditional access tolerates a null context: the version becomes null and the
            // enabled argument becomes false.
            _tracker = tracker ?? new TelemetryTracker(context?.CloudContext?.HuxleyVersion, context?.Config != null && context.Config.IsTelemetryEnabled);
        }

        public void TrackEmployeeCardCreation(int? cardId, Guid cardUid)
        {
            // A null cardId becomes a null observation, while the Guid is always present.
            _tracker.Track(new TrackableMetricsCollection()
                .Include("CARD_ID", cardId?.ToString())
                .Include("CARD_UID", cardUid.ToString())
                .Build("Cards", "EmployeeCardCreated"));
        }
    }
}
