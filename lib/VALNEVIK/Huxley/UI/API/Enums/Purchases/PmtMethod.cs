namespace VALNEVIK.Huxley.UI.API.Enums.Purchases
{
    /// <summary>Payment methods known by number; None is no method chosen.</summary>
    public enum PmtMethod
    {
        None
    }
}
