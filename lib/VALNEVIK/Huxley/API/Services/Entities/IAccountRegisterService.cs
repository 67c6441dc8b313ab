/*
 * Finds one account register by composite key or lists all registers of an account. It also has
 * the generic contract and validation.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IAccountRegisterService : IBusinessObjectService<IAccountRegister>, IValidator
    {
        IAccountRegister GetItemByKey(AccountRegisterKey key);
        IEnumerable<IAccountRegister> GetAccountRegisters(int accountId);
    }
}
