/*
 * Turns validation results into display text. An exception's messages are joined one per line, an
 * int is read as a payroll validation code, and a single result gives its own message.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Utilities
{
    /// <summary>The text shown to the user for validation results.</summary>
    public static class ValidationResultTextExtensions
    {
        public static string GetLocalisedValidationResultText(this HuxleyValidationException exception, IUIProductProfile productProfile, string screenName = null)
        {
            var text = string.Join(Environment.NewLine, exception.ValidationResults.Select(r => r.Message));
            // Two results "A" and "B" with the screen name "Pay" give "Pay: A" and then "B" on the
            // next line. With no screen name, only the lines are returned.
            return string.IsNullOrEmpty(screenName) ? text : screenName + ": " + text;
        }

        /// <summary>The display text of a payroll validation result's code.</summary>
        public static string GetLocalisedText(this int code, IUIProductProfile productProfile)
        {
            return ((VALNEVIK.Huxley.API.Payroll.ValidationCodes)code).GetLocalisedText(productProfile);
        }

        public static string GetLocalisedText(this IUIValidationResult result, IUIProductProfile productProfile, string format)
        {
            return result.Message;
        }
    }
}
