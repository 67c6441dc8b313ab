using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A bill, order or quote waiting to be e-mailed, with its supplier's card addresses and its own e-mail text, if any.</summary>
    public interface IPrintPurchasesEmailSummary : IPrintEmailSummary
    {
        int Id { get; }
        int CardId { get; }
        Guid Uid { get; }
        PrintSource Type { get; }
        string PurchaseNumber { get; }
        DateTime Date { get; }
        string SupplierName { get; }
        decimal Amount { get; }
    }
}
