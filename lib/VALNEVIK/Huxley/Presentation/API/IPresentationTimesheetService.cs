using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>The timesheet screen's own service; its lines come through the timesheet entry context.</summary>
    public interface IPresentationTimesheetService : IServiceBase
    {
    }
}
