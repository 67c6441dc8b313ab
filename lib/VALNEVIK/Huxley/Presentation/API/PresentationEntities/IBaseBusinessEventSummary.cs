using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>What opens a stored business event: its domain type, the screen that created it and its main line.</summary>
    public interface IBaseBusinessEventSummary
    {
        int Id { get; }
        Type BusinessDomainType { get; }
        int? CreatedByScreen { get; }
        PrimaryBusinessEventLineTypes PrimaryLineType { get; }
        object OtherInfo { get; }
    }
}
