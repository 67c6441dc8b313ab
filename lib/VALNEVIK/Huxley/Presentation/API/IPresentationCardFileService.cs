using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Presentation.API.Reporting.Reports.Cards;

namespace VALNEVIK.Huxley.Presentation.API
{
    public interface IPresentationCardFileService : IServiceBase
    {
        IEnumerable<IContactLogSummary> GetContactLogSummaryByCard(int cardId);
        decimal GetCustomerCurrentlyPastDue(int cardId);
        IList<IRptCardSummary> GetCardSummaries(CardType cardType);
        bool IsCardExistByType(short cardType);
        bool IsEmployeeTypeIndividualLabourHireExist();
        decimal GetSupplierCurrentlyPastDue(int cardId);
    }
}
