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
            return string.IsNullOrEmpty(screenName) ? text : screenName + ": " + text;
        }

        public static string GetLocalisedText(this IUIValidationResult result, IUIProductProfile productProfile, string format)
        {
            return result.Message;
        }
    }
}
