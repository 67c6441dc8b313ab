/*
 * Gives a card composite object, fetches one card's container by card id, and processes a
 * container that is handed back.
 */
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    public interface ICardContainerService : IServiceBase
    {
        CardCompositeObject GetCompositeObject();
        ICardContainer GetContainerObjectById(int cardId);
        void ProcessContainer(ICardContainer container);
    }
}
