namespace VALNEVIK.Huxley.API.Entities.MerchantConfig
{
    /// <summary>How the online payments service wants invoices handled: as the business prefers, or online at once.</summary>
    public enum ControlFlow
    {
        ServicePreference,
        OnlineInvInstantly
    }
}
