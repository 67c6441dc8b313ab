/*
 * Reads preferences for a given user id and writes a preferences object back; the write takes no
 * separate id.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Services.Core
{
    public interface IUserPreferencesService : IServiceBase
    {
        void SetPreferences(IUserPreferences preferences);
        IUserPreferences GetPreferences(int userId);
    }
}
