/*
 * Adds lookups of slips by card id or activity id, and a way to get the next slip id.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.API.Services.TimeBilling
{
    public interface IIntActivitySlipService : IActivitySlipService
    {
        IEnumerable<IActivitySlip> GetActivitySlipByCardId(int cardId);
        IEnumerable<IActivitySlip> GetActivitySlipsByActivityId(int activityId);
        /// <summary>
        /// Returns the next id as a string.
        /// </summary>
        string GetNextSlipId();
    }
}
