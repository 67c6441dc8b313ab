using System.Linq;

namespace VALNEVIK.Huxley.Utilities
{
    /// <summary>Account numbers as typed, turned into the form the company file keeps them in.</summary>
    public static class AccountUtility
    {
        /// <summary>
        /// A number typed with separators ("1-1110", "1 1110") is kept without them ("11110");
        /// anything that is not digits and separators is given back trimmed, as typed.
        /// </summary>
        public static string GetFormattedAccountNumber(string identifier)
        {
            if (string.IsNullOrWhiteSpace(identifier))
            {
                return identifier;
            }
            var trimmed = identifier.Trim();
            var digits = new string(trimmed.Where(char.IsDigit).ToArray());
            return digits.Length > 0 && trimmed.All(c => char.IsDigit(c) || c == '-' || c == ' ') ? digits : trimmed;
        }
    }
}
