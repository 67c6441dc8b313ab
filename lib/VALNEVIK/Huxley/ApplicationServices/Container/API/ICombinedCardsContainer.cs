using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The pair of cards a combine screen saves.</summary>
    public interface ICombinedCardsContainer : IObjectContainer
    {
        ICardPair CardPair { get; set; }
    }
}
