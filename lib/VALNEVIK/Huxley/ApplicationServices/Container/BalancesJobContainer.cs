/*
 * Holds a settable list of job budgets that stays null until assigned.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class BalancesJobContainer : IBalancesJobContainer
    {
        public List<IJobBudget> JobBudgets { get; set; }
    }
}
