/*
 * Contract for the statement screen. It builds one container from a print filter and an e-mail
 * filter, and updates an e-mail address held on a card, reporting the outcome as a bool.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IPrintStatementContext : IUIContext, IUIContainerProcessContext
    {
        IPrintStatementContainer GetPrintEmailStatement(IStatementSummaryFilter printFilter, IStatementSummaryFilter emailFilter);
        bool UpdateEmailAddressOnCard(string emailAddress, int emailNumber, int cardId);
    }
}
