using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Services.Core
{
    public interface ICompanySettingsService : IServiceBase
    {
        void SetSettings(ICompanySettings settings);
    }
}
