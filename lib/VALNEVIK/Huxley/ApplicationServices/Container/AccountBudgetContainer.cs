/*
 * Pairs account summaries with account budgets as two settable sequences; nothing here links a
 * budget to its account, so callers do the matching.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class AccountBudgetContainer : IAccountBudgetContainer
    {
        public IEnumerable<IAccountsSummary> Accounts { get; set; }
        public IEnumerable<IAccountBudget> AccountBudgets { get; set; }
    }
}
