/*
 * Turns a validation exception from the education bank feed import into a readable multi-line
 * report. ParseValidation writes a header line and then one entry per validation result. Each
 * entry comes from ParseValidationResult, which translates the result's code through Translate.
 * When the result carries a business object, its text is added on a following line.
 */
using System.Text;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;

namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds.Education
{
    internal class ImportBankFeedFileHelper : IImportBankFeedFileHelper
    {
        /// <summary>
        /// For example, one DateNotFound result carrying an object plus one result with an unknown
        /// code gives "Summary of errors", "Error : Date not found", the object's text, then a
        /// blank line for the unknown code. The blank line appears because AppendLine still runs on
        /// the empty string.
        /// </summary>
        public string ParseValidation(HuxleyValidationException huxleyValidationException)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("Summary of errors");
            foreach (var validationResult in huxleyValidationException.ValidationResults)
            {
                stringBuilder.AppendLine(ParseValidationResult(validationResult));
            }
            return stringBuilder.ToString();
        }

        internal string ParseValidationResult(IValidationResult errorResult)
        {
            // An unknown code returns empty here, before the business object check, so that
            // object's text is dropped too.
            var translatedMessage = Translate(errorResult.Code);
            if (string.IsNullOrEmpty(translatedMessage))
            {
                return string.Empty;
            }

            if (errorResult.BusinessObject != null)
            {
                // Separated by the platform newline, so the object's ToString text lands on its
                // own line under the message.
                translatedMessage += $"{System.Environment.NewLine}{errorResult.BusinessObject.ToString()}";
            }

            return translatedMessage;
        }

        /// <summary>
        /// Covers only the listed education bank feed codes; every other code maps to an empty
        /// string.
        /// </summary>
        private string Translate(int code)
        {
            switch (code)
            {
                case ValidationCodes.BankFeedEducationDateNotFound:
                    return "Error : Date not found";
                case ValidationCodes.BankFeedEducationAmountNotFound:
                    return "Error : Amount not found";
                case ValidationCodes.BankFeedEducationIsCreditNotFound:
                    return "Error : IsCredit not found";
                case ValidationCodes.BankFeedEducationInvalidDate:
                    return "Error : Date invalid";
                case ValidationCodes.BankFeedEducationDescriptionTooLong:
                    return "Error : Description too long";
                case ValidationCodes.BankFeedEducationDescriptionContainInvalidCharacter:
                    return "Error : Description contain invalid character";
                case ValidationCodes.BankFeedEducationInvalidAmount:
                    return "Error : Amount invalid";
                case ValidationCodes.BankFeedEducationInvalidIsCredit:
                    return "Error : IsCredit invalid";
                default:
                    return string.Empty;
            }
        }
    }
}
