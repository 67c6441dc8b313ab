/*
 * Stores activity slips, can delete them, and can update many slips in one call.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.TimeBilling
{
    public interface IActivitySlipService : IBusinessObjectService<IActivitySlip>, IDeletingService
    {
        /// <summary>
        /// Takes the whole set of slips in a single call instead of one call per slip.
        /// </summary>
        void UpdateItems(IEnumerable<IActivitySlip> items);
    }
}
