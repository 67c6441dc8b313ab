/*
 * A settable list of a job's budgets, saved together as the summary says.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A job's budgets, saved together.</summary>
    public interface IBalancesJobContainer : IObjectContainer
    {
        List<IJobBudget> JobBudgets { get; set; }
    }
}
