using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// The statements screens' data: the customers listed, the statement kinds last used, the card
    /// custom list names, and on saving the statements to print or e-mailed and the user's chosen layout.
    /// </summary>
    public interface IPrintStatementContainer : IObjectContainer
    {
        int? CurrentPrintStatementType { get; }
        int? CurrentEmailStatementType { get; }
        IList<IPrintStatementsSummary> PrintStatementList { get; }
        IList<IPrintStatementsEmailSummary> EmailStatementList { get; }
        IEnumerable<ICustomListLookup> CustomList { get; }
        IEnumerable<IUserProperty> CurrentUserPropertyList { get; }
        string CurrentUserPropertyName { get; set; }
        string CurrentUserPropertyValue { get; set; }
    }
}
