namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A supplier's balance owed and how much of it is overdue.</summary>
    public interface IBusinessInsightsAgedPayableBySupplierSummary
    {
        int SupplierDataRecordId { get; }
        string SupplierName { get; }
        decimal Amount { get; }
        decimal Overdue { get; }
    }
}
