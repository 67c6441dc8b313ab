using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    public interface IPresentationCardFileService : IServiceBase
    {
        IEnumerable<IContactLogSummary> GetContactLogSummaryByCard(int cardId);
        decimal GetCustomerCurrentlyPastDue(int cardId);
        decimal GetSupplierCurrentlyPastDue(int cardId);
        IEnumerable<IPersonalisedLettersCardMergeSummary> GetPersonalisedLettersCardMergeSummary(int[] cardIds);
        /// <summary>The card's address at the given place (1 to 5); null when it has none there.</summary>
        ICardAddress GetCardAddress(int cardId, int addressIndex);
    }
}
