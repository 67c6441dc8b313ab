/*
 * Holds a settable list of accounts that stays null until assigned.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class BalancesAccountContainer : IBalancesAccountContainer
    {
        public IList<IAccount> Accounts { get; set; }
    }
}
