using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// The statements screens' data: the customers listed, the statement kind last used, the card
    /// custom list names, and on saving the statements to print and the user's chosen layout.
    /// </summary>
    public interface IPrintStatementContainer : IObjectContainer
    {
        int? CurrentPrintStatementType { get; }
        IList<IPrintStatementsSummary> PrintStatementList { get; }
        IEnumerable<ICustomListLookup> CustomList { get; }
        IEnumerable<IUserProperty> CurrentUserPropertyList { get; }
        string CurrentUserPropertyName { get; set; }
        string CurrentUserPropertyValue { get; set; }
    }
}
