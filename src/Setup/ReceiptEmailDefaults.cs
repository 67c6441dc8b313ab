using System;

namespace VALNEVIK.Huxley.UI.Controllers.Setup
{
    /// <summary>
    /// Resolves the subject and message to use when emailing a receipt.
    /// Saved receipt/payment email options take priority, falling back to the
    /// Preferences > Email defaults for the active company.
    /// </summary>
    internal static class ReceiptEmailDefaults
    {
        /// <summary>
        /// Order of priority: saved subject, then preference subject, then "From " plus the company
        /// name. Whitespace-only values count as blank, so "  " falls through. With company "Acme"
        /// the result is "From Acme".
        /// </summary>
        internal static string ResolveSubject(string savedSubject, string preferenceSubject, string companyName)
        {
            if (!String.IsNullOrWhiteSpace(savedSubject))
            {
                return savedSubject;
            }

            if (!String.IsNullOrWhiteSpace(preferenceSubject))
            {
                return preferenceSubject;
            }

            return "From " + (companyName ?? String.Empty);
        }

        /// <summary>
        /// Same priority as the subject. Whitespace-only values fall through to DefaultMessage.
        /// </summary>
        internal static string ResolveMessage(string savedMessage, string preferenceMessage)
        {
            if (!String.IsNullOrWhiteSpace(savedMessage))
            {
                return savedMessage;
            }

            if (!String.IsNullOrWhiteSpace(preferenceMessage))
            {
                return preferenceMessage;
            }

            return DefaultMessage;
        }

        /// <summary>
        /// The {{customer_first_name}} placeholder is left as is here and is not replaced in this
        /// class.
        /// </summary>
        internal const string DefaultMessage = "Hi {{customer_first_name}}, Your receipt is ready";
    }
}
