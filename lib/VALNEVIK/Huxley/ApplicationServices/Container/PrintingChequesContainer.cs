/*
 * Holds cheque summaries, a form name with a save-template flag, and a drill-down state map.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class PrintingChequesContainer : IPrintingChequesContainer
    {
        public IEnumerable<IPrintingChequeSummary> PrintingCheques { get; set; }
        public string FormName { get; set; }
        public bool IsSaveFormTemplate { get; set; }
        /// <summary>
        /// Starts as an empty dictionary keyed by int, so state can be added without a null check.
        /// </summary>
        public Dictionary<int, bool> DrillDownStateList { get; set; } = new Dictionary<int, bool>();
    }
}
