using System;

namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.Cards
{
    /// <summary>Records the telemetry events of card screens.</summary>
    public interface ICardTelemetryTracker
    {
        void TrackEmployeeCardCreation(int? cardId, Guid cardUid);
    }
}
