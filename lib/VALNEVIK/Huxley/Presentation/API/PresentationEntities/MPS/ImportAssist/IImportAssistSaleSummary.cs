using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities.MPS.ImportAssist
{
    /// <summary>An invoice or order a statement payment names, with what is still owed on it.</summary>
    public interface IImportAssistSaleSummary
    {
        int RecordId { get; }
        SaleRegisterType SalesType { get; }
        string InvoiceNumber { get; }
        string CustomerName { get; }
        decimal TotalAmount { get; }
        decimal BalanceDue { get; }
    }
}
