/*
 * Extends the generic account contract with validation, an existence check by id, a lookup by
 * account type, level changes and a beginning balance.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IAccountService : IBusinessObjectService<IAccount>, IValidator
    {
        bool IsAccountExists(int accountId);
        IEnumerable<IAccount> GetAccountsByAccountType(AccountType accountType);
        /// <summary>
        /// IncrementLevel and DecrementLevel each change the level of the one account given by id.
        /// </summary>
        void IncrementLevel(int accountId);
        void DecrementLevel(int accountId);
        /// <summary>
        /// Returns a decimal beginning balance for one account as of a start date.
        /// </summary>
        decimal GetBeginningBalance(int accountId, DateTime dateFrom);
    }
}
