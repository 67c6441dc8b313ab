namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>How the money on a receipt was received.</summary>
    public enum PrintingReceiptType
    {
        Other,
        CreditCard,
        Eftpos
    }
}
