namespace VALNEVIK.Huxley.API.Core.Validation
{
    /// <summary>Codes of validation results that callers look for.</summary>
    public static class MsgCode
    {
        public const int CompanyNameRequired = 1001;
        public const int InvalidConversionMonthLastFinancialMonth = 1002;
        public const int InvalidFinancialYear = 1003;
        public const int CompanyFileExists = 1004;
    }
}
