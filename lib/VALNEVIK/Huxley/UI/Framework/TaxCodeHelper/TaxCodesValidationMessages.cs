namespace VALNEVIK.Huxley.UI.Framework.TaxCodeHelper
{
    /// <summary>The codes of tax code validation results.</summary>
    public static class TaxCodesValidationMessages
    {
        /// <summary>The tax code chosen to combine is the one it would be combined into.</summary>
        public const int MAIN_TAXCODE_ISALREADY_BEING_COMBINED = 4825;
    }
}
