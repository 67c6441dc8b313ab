/*
 * Gives the time billing registers of one activity for a given year, and deletes all registers of
 * an activity.
 */
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.TimeBilling
{
    public interface IIntTimeBillingTaskRegistersService : IBusinessObjectService<ITimeBillingTaskRegisters>
    {
        /// <summary>
        /// Takes the activity id and a year, so the registers are kept per year.
        /// </summary>
        ITimeBillingTaskRegisters GetYearRegisters(int activityId, int year);
        void DeleteActivityRegisters(int activityId);
    }
}
