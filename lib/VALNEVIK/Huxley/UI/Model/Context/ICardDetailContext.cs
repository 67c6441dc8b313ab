using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the card screen and its tabs: the card with what is shown and saved along with it.</summary>
    public interface ICardDetailContext : ICardContext, IUIContainerProcessContext
    {
        new ICardContainer GetContainerObject();
        ICardContainer GetContainerObjectByType(CardType cardType, int cardId);
        ICardContainer GetNewContainerObject(CardType cardType);
        void ResetContainer();
        /// <summary>The id of the card saved last.</summary>
        int? SavedCardId { get; }
        /// <summary>The number of documents attached to each of the given cards, by card uid.</summary>
        Dictionary<string, int> GetCount(List<string> cardUids);
    }
}
