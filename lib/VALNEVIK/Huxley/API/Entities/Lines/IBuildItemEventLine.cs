namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>An item's line on a build: units out (below zero) or in, at a unit cost.</summary>
    public interface IBuildItemEventLine
    {
        int ItemId { get; set; }
        int? LocationId { get; set; }
        decimal UnitCount { get; set; }
        decimal UnitCost { get; set; }
        decimal Amount { get; set; }
        int? JobId { get; set; }
    }
}
