namespace VALNEVIK.Huxley.API.Entities.MerchantConfig
{
    /// <summary>How invoices go online: as the company's service preference says, or instantly.</summary>
    public enum ControlFlow
    {
        ServicePreference,
        OnlineInvInstantly
    }
}
