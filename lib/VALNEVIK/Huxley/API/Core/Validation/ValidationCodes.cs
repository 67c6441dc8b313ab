/*
 * Integer codes grouped by range: 1001 and 1002 are general, 1101 to 1108 are bank feed education
 * import checks, 2001 is in CommonRules, and 4994 to 4998 are business rules. The codes are plain
 * ints, so 1001 here is the same number as TransactionValidationCode.YourLastTransaction, and only
 * the context tells them apart.
 */
namespace VALNEVIK.Huxley.API.Core.Validation
{
    /// <summary>Codes of validation results that screens answer with their own message.</summary>
    public static class ValidationCodes
    {
        public const int FormattingFail = 1001;
        public const int PurchaseEventUsed = 1002;
        public const int BankFeedEducationDateNotFound = 1101;
        public const int BankFeedEducationAmountNotFound = 1102;
        public const int BankFeedEducationIsCreditNotFound = 1103;
        public const int BankFeedEducationInvalidDate = 1104;
        public const int BankFeedEducationDescriptionTooLong = 1105;
        public const int BankFeedEducationDescriptionContainInvalidCharacter = 1106;
        public const int BankFeedEducationInvalidAmount = 1107;
        public const int BankFeedEducationInvalidIsCredit = 1108;
        public const int BusinessRule_Validation_MSuperLineCorrespondingErrors = 4994;
        public const int BusinessRule_Validation_MSuperBatchCorrespondingErrors = 4995;
        public const int BusinessRule_Validation_AddressValidationError = 4998;

        /// <summary>
        /// Nested, so callers refer to ValidationCodes.CommonRules.StringRequiredNotWhitespace.
        /// </summary>
        public static class CommonRules
        {
            public const int StringRequiredNotWhitespace = 2001;
        }
    }
}
