using System.Collections.Generic;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the card file list.</summary>
    public interface ICardListContext : IUIContext
    {
        ICardListContainer GetContainerObject();
        /// <summary>The number of documents attached to each of the given cards, by card uid.</summary>
        Dictionary<string, int> GetCount(List<string> cardUids);
    }
}
