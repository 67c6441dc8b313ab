/*
 * Keeps each activity's time billing registers, one record for each activity and year. It can hand
 * out a year's registers, always holding twelve months for a new year, and it removes all of an
 * activity's records through DeleteItem.
 */
using System.Linq;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    public class TimeBillingTaskRegistersService : StoreService<ITimeBillingTaskRegisters, TimeBillingTaskRegisters>, IIntTimeBillingTaskRegistersService
    {
        public TimeBillingTaskRegistersService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>The activity's stored registers of the year, or twelve empty months when none are stored.</summary>
        public ITimeBillingTaskRegisters GetYearRegisters(int activityId, int year)
        {
            // An activityId of 0 never looks for a stored record, so it always gets the empty
            // year.
            var stored = activityId == 0 ? null : Records.FirstOrDefault(r => r.ActivityId == activityId && r.Year == year);
            if (stored != null)
            {
                // Returns Database.Copy(stored), not the record held in Records.
                return Database.Copy(stored);
            }
            var registers = new TimeBillingTaskRegisters { ActivityId = activityId, Year = year };
            // A year that is not stored is not saved here; it comes back with months 1 to 12, one
            // register each.
            registers.Registers.AddRange(Enumerable.Range(1, 12).Select(month => new TimeBillingTaskRegister { Month = month }));
            return registers;
        }

        public void DeleteActivityRegisters(int activityId)
        {
            // The ids are gathered into a list first, so the deletions do not alter the sequence
            // being walked.
            foreach (var id in Records.Where(r => r.ActivityId == activityId).Select(r => r.Id).ToList())
            {
                DeleteItem(id);
            }
        }
    }
}
