using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    public interface IPresentationLookupService : IServiceBase
    {
        IAccountLookup GetAccountLookupById(int id);
    }
}
