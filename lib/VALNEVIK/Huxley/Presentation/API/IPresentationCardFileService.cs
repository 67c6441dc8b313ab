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
    }
}
