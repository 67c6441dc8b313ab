namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Units of an item moved into a location, or out of it below nil.</summary>
    public interface IInventoryMoveEventLine
    {
        int ItemId { get; set; }
        int LocationId { get; set; }
        decimal UnitCount { get; set; }
    }
}
