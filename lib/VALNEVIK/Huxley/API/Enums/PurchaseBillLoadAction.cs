namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>How a new bill starts: blank, from a recurring schedule, or from the quote or order it converts.</summary>
    public enum PurchaseBillLoadAction
    {
        LoadDefault,
        LoadFromSchedule,
        LoadFromQuote,
        LoadFromOrder
    }
}
