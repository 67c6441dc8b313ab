/*
 * Reads every job stored in the company file into a new job list container, each job as a copy
 * made by the database.
 */
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The job list screen's context: every job of the file as summaries.</summary>
    public class JobListContext : UIContext
    {
        public JobListContext(IUIContext context) : base(context)
        {
        }

        public IJobListContainer GetContainerObject()
        {
            // Nothing is cached: each call reads the table again, so jobs saved since the last
            // call appear.
            return new JobListContainer { Jobs = Database.Table<Data.Job>().Select(Database.Copy).ToList() };
        }
    }
}
