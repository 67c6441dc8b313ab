/*
 * Returns a blank card pair and combines a filled pair, returning the resulting pair. The service
 * also validates pairs.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Combine
{
    public interface ICombineCardsService : IServiceBase, IValidator
    {
        ICardPair GetNewCardPair();
        ICardPair CombineCards(ICardPair cardPair);
    }
}
