namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The tax one tax code puts on a line: the amount taxed and the tax.</summary>
    public interface ITaxTransactionComponent
    {
        int TaxCodeId { get; set; }
        decimal Amount { get; set; }
        decimal TaxBasisAmount { get; set; }
    }
}
