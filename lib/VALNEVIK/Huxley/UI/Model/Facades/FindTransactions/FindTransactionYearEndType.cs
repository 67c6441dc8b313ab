namespace VALNEVIK.Huxley.UI.Model.Facades.FindTransactions
{
    /// <summary>Which year-end adjustments a search shows: Current, Historical and Both on find transactions; All, Exclude and Include on the journals.</summary>
    public enum FindTransactionYearEndType
    {
        Current,
        Historical,
        Both,
        All,
        Exclude,
        Include
    }
}
