/*
 * Holds a card, the jobs still to reimburse, the jobs reimbursed and a reimbursed flag.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IJobReimburseContainer : IObjectContainer
    {
        ICard Card { get; }
        /// <summary>
        /// Get-only, while JobsReimbursed below can be replaced.
        /// </summary>
        IList<IJobReimburseSummary> JobsToReimbursed { get; }
        IList<IJobReimburseSummary> JobsReimbursed { get; set; }
        bool IsReimbursed { get; set; }
    }
}
