using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.TimeBilling
{
    /// <summary>The timesheet entries of employees.</summary>
    public interface IIntTimesheetEntryService : IServiceBase
    {
    }
}
