/*
 * A list type of UIJobSelection items over jobs, with an empty constructor and one that takes the
 * jobs to wrap.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    public class UIJobSelectionList : UIModelList<UIJobSelection, IJob>
    {
        public UIJobSelectionList()
        {
        }

        public UIJobSelectionList(IEnumerable<IJob> jobs) : base(jobs)
        {
        }
    }
}
