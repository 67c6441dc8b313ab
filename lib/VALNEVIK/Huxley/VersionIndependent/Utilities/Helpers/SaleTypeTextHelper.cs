using System.Text.RegularExpressions;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.VersionIndependent.Utilities.Helpers
{
    /// <summary>The text a sale kind is offered under: its Languages text, else its name in words ("NonTimeBilled" as "Non Time Billed").</summary>
    public static class SaleTypeTextHelper
    {
        public static string GetLocalisedText(this SaleType saleType, IUIProductProfile productProfile)
        {
            return Words(EnumExtensions.GetLocalisedText(saleType, productProfile));
        }

        public static string GetLocalisedText(this SalesTypesDetailed salesType, IUIProductProfile productProfile)
        {
            return Words(EnumExtensions.GetLocalisedText(salesType, productProfile));
        }

        private static string Words(string text)
        {
            return Regex.Replace(text, "(?<=[a-z])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
        }
    }
}
