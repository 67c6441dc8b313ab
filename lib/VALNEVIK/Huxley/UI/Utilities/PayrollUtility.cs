using System.Globalization;

namespace VALNEVIK.Huxley.UI.Utilities
{
    public static class PayrollUtility
    {
        /// <summary>A payroll year as the years it spans, such as "2023/2024" for the year ending June 2024.</summary>
        public static string GenerateBackFillYearText(int payrollYear)
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}/{1}", payrollYear - 1, payrollYear);
        }
    }
}
