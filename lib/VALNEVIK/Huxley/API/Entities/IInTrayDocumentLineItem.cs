namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A line text recognition read from an in-tray document.</summary>
    public interface IInTrayDocumentLineItem
    {
        string Description { get; }
        string ItemNumber { get; }
        decimal Quantity { get; }
        /// <summary>In cents.</summary>
        decimal UnitPrice { get; }
        /// <summary>In cents.</summary>
        decimal Amount { get; }
        string AccountCode { get; }
        /// <summary>The code of the tax code read.</summary>
        string TaxType { get; }
        /// <summary>The number or name of the job read.</summary>
        string Job { get; }
    }
}
