using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>One activity slip as the activity log shows it.</summary>
    public interface IActivityLogSummary
    {
        int Id { get; }
        string SlipID { get; }
        DateTime Date { get; }
        string ActivityName { get; }
        string CustomerName { get; }
        decimal UnitCount { get; }
        decimal Rate { get; }
        decimal Amount { get; }
        string Notes { get; }
    }
}
