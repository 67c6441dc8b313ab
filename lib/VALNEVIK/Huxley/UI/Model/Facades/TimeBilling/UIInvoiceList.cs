namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    /// <summary>Which slips the time billing invoice list shows: those billed in full (service) or those still to bill (work in progress).</summary>
    public enum UIInvoiceList
    {
        Service,
        WorkInProgress
    }
}
