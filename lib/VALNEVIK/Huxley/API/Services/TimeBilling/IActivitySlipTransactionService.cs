using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.TimeBilling
{
    public interface IActivitySlipTransactionService : IBusinessObjectService<IActivitySlipTransaction>
    {
        /// <summary>A line billing that much of the slip: its activity, job, date, notes and rate taken from the slip.</summary>
        IActivitySlipTransactionLine GetNewLine(int activitySlipId, decimal billInDollar, decimal billInUnits);
    }
}
