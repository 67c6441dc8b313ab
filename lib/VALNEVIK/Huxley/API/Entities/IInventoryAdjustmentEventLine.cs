namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>One item's change on an inventory adjustment: units in (or out, below zero) at a unit cost, against an account.</summary>
    public interface IInventoryAdjustmentEventLine
    {
        int ItemId { get; set; }
        int LocationId { get; set; }
        decimal UnitCount { get; set; }
        decimal UnitCost { get; set; }
        decimal Amount { get; set; }
        int AccountId { get; set; }
        int? JobId { get; set; }
        string Memo { get; set; }
    }
}
