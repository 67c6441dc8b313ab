/*
 * Holds a card with two lists of job reimburse summaries and an IsReimbursed flag; both lists
 * start null and the flag false, so callers must assign lists before adding.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class JobReimburseContainer : IJobReimburseContainer
    {
        public ICard Card { get; set; }
        public IList<IJobReimburseSummary> JobsToReimbursed { get; set; }
        public IList<IJobReimburseSummary> JobsReimbursed { get; set; }
        public bool IsReimbursed { get; set; }
    }
}
