using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>What text recognition read from an in-tray document; amounts are in cents.</summary>
    public interface IInTrayDocumentData
    {
        string Abn { get; }
        string InvoiceNumber { get; }
        string BillNumber { get; }
        string InvoiceDate { get; }
        string InvoiceAmount { get; }
        string Comment { get; }
        bool IsFromAPI { get; }
        decimal TotalAmount { get; }
        decimal TotalAmountExcludingTax { get; }
        bool IsTaxInclusive { get; }
        IList<IInTrayDocumentLineItem> LineItems { get; }
    }
}
