/*
 * Lists all account budgets and writes a list of changed budgets back in one call.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IAccountBudgetService : IServiceBase
    {
        IEnumerable<IAccountBudget> GetAccountBudgets();
        void Update(List<IAccountBudget> budgets);
    }
}
