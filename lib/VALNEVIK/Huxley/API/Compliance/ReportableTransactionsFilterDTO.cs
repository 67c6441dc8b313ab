namespace VALNEVIK.Huxley.API.Compliance
{
    /// <summary>The financial year (ending 30 June of Year) and the payments of it to list.</summary>
    public class ReportableTransactionsFilterDTO
    {
        public int Year { get; set; }
        public ReportableTransactionOptions Option { get; set; }
    }
}
