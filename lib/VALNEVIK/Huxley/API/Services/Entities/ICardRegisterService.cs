/*
 * Fetches card registers for a set of keys and assigns one card id to a list of new registers. It
 * also updates one register.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface ICardRegisterService : IBusinessObjectService<ICardRegister>
    {
        IEnumerable<ICardRegister> GetItems(IEnumerable<CardRegisterKey> keys);
        /// <summary>
        /// Returns a list of registers after setting the given card id on them.
        /// </summary>
        List<ICardRegister> SetCardOnNewItems(int cardId, List<ICardRegister> registers);
        ICardRegister Update(ICardRegister register);
    }
}
