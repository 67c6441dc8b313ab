namespace VALNEVIK.Huxley.API.BankFeeds
{
    /// <summary>A line of the transaction a rule makes: its share of the statement line on an account.</summary>
    public interface IBankFeedRuleAllocation
    {
        int LineNumber { get; set; }
        int AccountId { get; set; }
        BankFeedRuleAllocationType AllocationType { get; set; }
        decimal AllocationValue { get; set; }
        int? TaxCodeId { get; set; }
        bool TaxInclusive { get; set; }
        /// <summary>The share of the statement line last worked out for the line (SetAllocationAmount).</summary>
        decimal Amount { get; set; }
    }
}
