namespace VALNEVIK.Huxley.API.Core.Validation
{
    /// <summary>Codes of validation results that screens answer with their own message.</summary>
    public static class ValidationCodes
    {
        public const int FormattingFail = 1001;
        public const int PurchaseEventUsed = 1002;

        public static class CommonRules
        {
            public const int StringRequiredNotWhitespace = 2001;
        }
    }
}
