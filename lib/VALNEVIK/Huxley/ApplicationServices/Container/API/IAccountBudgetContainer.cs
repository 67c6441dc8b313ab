/*
 * Gives, read-only, the account summaries available for budgeting and the budgets already stored.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Accounts to budget for, and the budgets stored.</summary>
    public interface IAccountBudgetContainer : IObjectContainer
    {
        /// <summary>
        /// Both sequences are get-only, so a caller can read them but not replace them.
        /// </summary>
        IEnumerable<IAccountsSummary> Accounts { get; }
        IEnumerable<IAccountBudget> AccountBudgets { get; }
    }
}
