using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The cheques of a cheque run, the form they print on, and which payments can still be opened for change.</summary>
    public interface IPrintingChequesContainer : IObjectContainer
    {
        IEnumerable<IPrintingChequeSummary> PrintingCheques { get; set; }
        string FormName { get; set; }
        bool IsSaveFormTemplate { get; set; }
        Dictionary<int, bool> DrillDownStateList { get; }
    }
}
