namespace VALNEVIK.Huxley.API.Configuration
{
    /// <summary>The tax code settings of a product's configuration; the send-to-accountant screen names it by alias only.</summary>
    public static class TaxCode
    {
    }
}
