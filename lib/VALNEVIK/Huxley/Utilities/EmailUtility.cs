using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace VALNEVIK.Huxley.Utilities
{
    public static class EmailUtility
    {
        public static bool IsValidEmailAddress(string email)
        {
            return !string.IsNullOrWhiteSpace(email) && Regex.IsMatch(email.Trim(), @"^[^@\s;,]+@[^@\s;,]+\.[^@\s;,.]+$");
        }

        /// <summary>
        /// Each address of a list separated by semicolons or commas, with whether it is valid; a list
        /// with no address gives one invalid entry.
        /// </summary>
        public static List<Tuple<bool, string>> ValidateEmailAdresses(this string emailAddresses)
        {
            var addresses = (emailAddresses ?? string.Empty).Split(';', ',').Select(a => a.Trim()).Where(a => a.Length > 0).ToList();
            return addresses.Count == 0
                ? new List<Tuple<bool, string>> { Tuple.Create(false, emailAddresses) }
                : addresses.Select(a => Tuple.Create(IsValidEmailAddress(a), a)).ToList();
        }
    }
}
