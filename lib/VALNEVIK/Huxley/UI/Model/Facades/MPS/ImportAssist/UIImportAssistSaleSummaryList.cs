/*
 * Wraps a sequence of sale summaries as UIImportAssistSaleSummary items through UIObjectList.
 * Unlike the other lists here, it offers no empty constructor.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities.MPS.ImportAssist;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.MPS.ImportAssist
{
    public class UIImportAssistSaleSummaryList : UIObjectList<UIImportAssistSaleSummary, IImportAssistSaleSummary>
    {
        public UIImportAssistSaleSummaryList(IEnumerable<IImportAssistSaleSummary> items) : base(items)
        {
        }
    }
}
