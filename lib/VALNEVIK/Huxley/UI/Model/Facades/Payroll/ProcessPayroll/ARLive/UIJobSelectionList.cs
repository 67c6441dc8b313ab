/*
 * Typed list of job selection wrappers. The constructor that takes lookups hands them to the
 * UIModelList base.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    public class UIJobSelectionList : UIModelList<UIJobSelection, IJobLookup>
    {
        public UIJobSelectionList()
        {
        }

        public UIJobSelectionList(IEnumerable<IJobLookup> jobs) : base(jobs)
        {
        }
    }
}
