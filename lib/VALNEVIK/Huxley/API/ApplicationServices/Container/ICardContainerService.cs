using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    public interface ICardContainerService : IServiceBase
    {
        CardCompositeObject GetCompositeObject();
    }
}
