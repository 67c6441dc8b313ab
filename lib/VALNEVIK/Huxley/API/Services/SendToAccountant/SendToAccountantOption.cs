namespace VALNEVIK.Huxley.API.Services.SendToAccountant
{
    /// <summary>The information the accountant asks for.</summary>
    public enum SendToAccountantOption
    {
        Standardised,
        SLP,
        BASLink
    }
}
