using System.Linq;

namespace VALNEVIK.Huxley.Utilities.General
{
    public static class ValidationCodeExtensions
    {
        /// <summary>Whether the value is one of those given.</summary>
        public static bool In<T>(this T value, params T[] values)
        {
            return values.Contains(value);
        }

        /// <summary>Whether the given value is one of the array's.</summary>
        public static bool In<T>(this T[] values, T value)
        {
            return values.Contains(value);
        }

        /// <summary>Whether a result's code is one of the given payroll check codes.</summary>
        public static bool In(this int code, params VALNEVIK.Huxley.API.Payroll.ValidationCodes[] codes)
        {
            return codes.Any(c => (int)c == code);
        }
    }
}
