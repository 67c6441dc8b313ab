namespace VALNEVIK.Huxley.API.Entities.MerchantConfig
{
    /// <summary>Whether invoices go online at once or as the company's preference says.</summary>
    public enum ControlFlow
    {
        ServicePreference,
        OnlineInvInstantly
    }
}
