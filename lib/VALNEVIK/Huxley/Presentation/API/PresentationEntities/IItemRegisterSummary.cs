using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>One movement of an item in the item register, with the running figures after it.</summary>
    public interface IItemRegisterSummary
    {
        DateTime Date { get; }
        int ItemId { get; }
        string ItemNumber { get; }
        string ItemName { get; }
        string Reference { get; }
        string Memo { get; }
        double? Quantity { get; }
        decimal? Amount { get; }
        double? OnHand { get; set; }
        decimal? CurrentValue { get; set; }
    }
}
