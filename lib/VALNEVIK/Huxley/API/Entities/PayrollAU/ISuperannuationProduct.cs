namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A regulated superannuation product of the published fund list.</summary>
    public interface ISuperannuationProduct
    {
        string SuperannuationProductName { get; }
        string SuperannuationProductId { get; }
        string SuperannuationProductAbn { get; }
        string SuperFundIdentifier { get; }
    }
}
