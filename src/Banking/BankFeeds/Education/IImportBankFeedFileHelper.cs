using System.Linq;
using System.Security;
using VALNEVIK.Huxley.API;

namespace VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds.Education
{
    /// <summary>
    /// For importing and parsing errors from a file for session education.
    /// </summary>
    public interface IImportBankFeedFileHelper 
    {
        /// <summary>
        /// Parses the huxley validation exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>string that contains an aggregated of the validation error</returns>
        string ParseValidation(HuxleyValidationException exception);
    }
}
