/*
 * Stores activities and can also delete and validate them, find one by identifier, and give a
 * default rate for an activity, card and customer.
 */
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.TimeBilling
{
    public interface IActivityService : IBusinessObjectService<IActivity>, IDeletingService, IValidator
    {
        IActivity GetActivityByIdentifier(string identifier);
        /// <summary>
        /// All three ids take part in choosing the rate.
        /// </summary>
        decimal GetDefaultRate(int activityId, int cardId, int customerId);
    }
}
