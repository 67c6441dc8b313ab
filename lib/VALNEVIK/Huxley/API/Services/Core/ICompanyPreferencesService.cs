/*
 * Declares the service contract that gets and saves one ICompanyPreferences object for the open
 * company file.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Services.Core
{
    /// <summary>Reads and writes the company's preferences.</summary>
    public interface ICompanyPreferencesService : IServiceBase
    {
        ICompanyPreferences GetPreferences();
        /// <summary>
        /// Takes the same kind of object that GetPreferences answers.
        /// </summary>
        void SetPreferences(ICompanyPreferences preferences);
    }
}
