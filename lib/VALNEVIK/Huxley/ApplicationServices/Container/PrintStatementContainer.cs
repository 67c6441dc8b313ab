/*
 * Holds statement print and email lists, the chosen print and email statement types, a custom list
 * and the user property list with one property name and value.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class PrintStatementContainer : IPrintStatementContainer
    {
        /// <summary>
        /// Nullable, so null means no statement type has been set, distinct from type zero.
        /// </summary>
        public int? CurrentPrintStatementType { get; set; }
        public int? CurrentEmailStatementType { get; set; }
        /// <summary>
        /// Both lists start empty; CustomList and the property fields start null.
        /// </summary>
        public IList<IPrintStatementsSummary> PrintStatementList { get; set; } = new List<IPrintStatementsSummary>();
        public IList<IPrintStatementsEmailSummary> EmailStatementList { get; set; } = new List<IPrintStatementsEmailSummary>();
        public IEnumerable<ICustomListLookup> CustomList { get; set; }
        public IEnumerable<IUserProperty> CurrentUserPropertyList { get; set; }
        public string CurrentUserPropertyName { get; set; }
        public string CurrentUserPropertyValue { get; set; }
    }
}
