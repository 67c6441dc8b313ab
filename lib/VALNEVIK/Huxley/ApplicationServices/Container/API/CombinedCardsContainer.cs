using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// Holds a pair of cards; null until set.
    /// </summary>
    public class CombinedCardsContainer : ICombinedCardsContainer
    {
        public ICardPair CardPair { get; set; }
    }
}
