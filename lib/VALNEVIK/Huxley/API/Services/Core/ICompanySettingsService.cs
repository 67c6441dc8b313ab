/*
 * Reads the company settings as one object and writes a whole settings object back.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Services.Core
{
    public interface ICompanySettingsService : IServiceBase
    {
        ICompanySettings GetSettings();
        void SetSettings(ICompanySettings settings);
    }
}
