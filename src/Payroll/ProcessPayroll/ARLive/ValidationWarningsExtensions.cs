/*
 * Queries a sequence of UI validation results by severity and secondary code. FailsValidation
 * gives a pass or fail over the whole set. The other four methods first keep results of exactly
 * one severity, Warning or Error, then match SecondaryCode against the given codes through In. The
 * Contains methods answer yes or no, while the Of methods return the matches.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.Utilities.General;
using ValidationCodes = VALNEVIK.Huxley.API.Payroll.ValidationCodes;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public static class ValidationWarningsExtensions
    {
        /// <summary>
        /// Warnings count as failures just like errors, so a set holding only warnings still
        /// returns true; other severities are ignored.
        /// </summary>
        public static bool FailsValidation(this IEnumerable<IUIValidationResult> validationResults)
        {
            return validationResults.Any(a => a.Severity.In(Severity.Error, Severity.Warning));
        }

        /// <summary>
        /// Only results whose severity is exactly Warning are considered, so an error carrying a
        /// listed code does not make this true.
        /// </summary>
        public static bool ContainsWarningFor(this IEnumerable<IUIValidationResult> validationResults, params ValidationCodes[] validationCodes)
        {
            if (validationResults.IsEmpty())
            {
                return false;
            }

            return validationResults
                .Where(validationResult => validationResult.Severity == Severity.Warning)
                .Where(validationResult => validationResult.SecondaryCode.In(validationCodes))
                .Any();
        }

        /// <summary>
        /// Both paths return a new list, so callers can change it without affecting the source
        /// sequence.
        /// </summary>
        public static List<IUIValidationResult> OfWarningType(this IEnumerable<IUIValidationResult> validationResults, params ValidationCodes[] validationCodes)
        {
            if (validationResults.IsEmpty())
            {
                return new List<IUIValidationResult>();
            }

            return validationResults
                .Where(validationResult => validationResult.Severity == Severity.Warning)
                .Where(validationResult => validationResult.SecondaryCode.In(validationCodes))
                .ToList();
        }

        /// <summary>
        /// Mirrors ContainsWarningFor for Error severity; warnings carrying a listed code are
        /// ignored.
        /// </summary>
        public static bool ContainsErrorFor(this IEnumerable<IUIValidationResult> validationResults, params ValidationCodes[] validationCodes)
        {
            if (validationResults.IsEmpty())
            {
                return false;
            }

            return validationResults
                .Where(validationResult => validationResult.Severity == Severity.Error)
                .Where(validationResult => validationResult.SecondaryCode.In(validationCodes))
                .Any();
        }

        /// <summary>
        /// Returns as a new list the errors that ContainsErrorFor would detect for the same codes.
        /// </summary>
        public static List<IUIValidationResult> OfErrorType(this IEnumerable<IUIValidationResult> validationResults, params ValidationCodes[] validationCodes)
        {
            if (validationResults.IsEmpty())
            {
                return new List<IUIValidationResult>();
            }

            return validationResults
                .Where(validationResult => validationResult.Severity == Severity.Error)
                .Where(validationResult => validationResult.SecondaryCode.In(validationCodes))
                .ToList();
        }
    }
}
