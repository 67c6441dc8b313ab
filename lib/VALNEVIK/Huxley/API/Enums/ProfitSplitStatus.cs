namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The part an equity account plays in splitting profit among partners.</summary>
    public enum ProfitSplitStatus
    {
        None,
        CurrentEarnings,
        RetainedEarnings,
        HasBeenUsedAsCurrentEarnings,
        HasBeenUsedAsRetainedEarnings
    }
}
