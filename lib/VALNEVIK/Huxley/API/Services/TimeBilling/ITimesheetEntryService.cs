/*
 * Has no members beyond IServiceBase.
 */
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.TimeBilling
{
    public interface ITimesheetEntryService : IServiceBase
    {
    }
}
