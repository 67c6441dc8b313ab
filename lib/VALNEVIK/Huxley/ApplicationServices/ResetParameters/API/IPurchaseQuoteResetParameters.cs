namespace VALNEVIK.Huxley.ApplicationServices.ResetParameters.API
{
    /// <summary>How the next new quote is started: blank for the supplier, or from a schedule.</summary>
    public interface IPurchaseQuoteResetParameters
    {
        int? CardId { get; set; }
        int ActionId { get; set; }
        bool LoadRecurring { get; set; }
    }
}
