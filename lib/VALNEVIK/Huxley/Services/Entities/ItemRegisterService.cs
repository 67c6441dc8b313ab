/*
 * Looks up an item's monthly register by item, year and month.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class ItemRegisterService : StoreService<IItemRegister, ItemRegister>, IIntItemRegisterService
    {
        public ItemRegisterService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>The stored month's register, or an empty one for that month when nothing was recorded.</summary>
        public IItemRegister GetItemByKey(ItemRegisterKey key)
        {
            // Item, year and month together pick the row, and the first match is taken. When none
            // matches, the returned register carries only the key, with default values for
            // everything else.
            var stored = Records.FirstOrDefault(r => r.ItemId == key.ItemId && r.Year == key.Year && r.Month == key.Month);
            return stored != null ? Database.Copy(stored) : new ItemRegister { ItemId = key.ItemId, Year = key.Year, Month = key.Month };
        }
    }
}
