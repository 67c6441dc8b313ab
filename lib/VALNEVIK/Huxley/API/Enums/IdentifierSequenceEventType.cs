namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The kinds of sale that are numbered in sequence.</summary>
    public enum IdentifierSequenceEventType
    {
        SalesInvoice,
        SalesOrder,
        SalesQuote
    }
}
