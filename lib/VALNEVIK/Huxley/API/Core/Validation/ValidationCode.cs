namespace VALNEVIK.Huxley.API.Core.Validation
{
    /// <summary>Codes of validation results that callers tell apart.</summary>
    public static class ValidationCode
    {
        public const int BASLinkPreConversionPurgeOfFinancial = 5101;
    }
}
