namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Two tax codes to combine: the secondary one is merged into the primary one.</summary>
    public interface ITaxCodePair
    {
        ITaxCode PrimaryTaxCode { get; set; }
        ITaxCode SecondaryTaxCode { get; set; }
    }
}
