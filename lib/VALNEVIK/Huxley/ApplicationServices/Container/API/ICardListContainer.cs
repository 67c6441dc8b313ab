using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The cards of the card file list.</summary>
    public interface ICardListContainer
    {
        IEnumerable<ICardSummary> Cards { get; }
    }
}
