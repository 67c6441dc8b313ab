/*
 * Holds jobs as UIJob facades over IJob entities. Both constructors only pass on to the
 * UIEntityList base.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Jobs
{
    public class UIJobList : UIEntityList<UIJob, IJob>
    {
        public UIJobList()
        {
        }

        public UIJobList(IEnumerable<IJob> jobs) : base(jobs)
        {
        }
    }
}
