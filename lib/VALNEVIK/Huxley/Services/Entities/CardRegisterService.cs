using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class CardRegisterService : StoreService<ICardRegister, CardRegister>, ICardRegisterService
    {
        public CardRegisterService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>The stored register of each key, or a new empty one for a month with nothing recorded.</summary>
        public IEnumerable<ICardRegister> GetItems(IEnumerable<CardRegisterKey> keys)
        {
            return keys.Select(key =>
            {
                var stored = Records.FirstOrDefault(r => r.CardId == key.CardId && r.Year == key.Year && r.Month == key.Month);
                return stored != null ? Database.Copy(stored) : (ICardRegister)new CardRegister { CardId = key.CardId, Year = key.Year, Month = key.Month };
            }).ToList();
        }

        /// <summary>Gives the registers of a card just saved its id and stores them; the given registers receive their ids.</summary>
        public List<ICardRegister> SetCardOnNewItems(int cardId, List<ICardRegister> registers)
        {
            foreach (var register in registers)
            {
                register.CardId = cardId;
                InsertItem(register);
            }
            return registers;
        }

        /// <summary>Stores a register; one of a card not yet saved stays in memory until the card is.</summary>
        public ICardRegister Update(ICardRegister register)
        {
            if (register.CardId == 0)
            {
                return register;
            }
            return register.IsNew ? InsertItem(register) : UpdateItem(register);
        }
    }
}
