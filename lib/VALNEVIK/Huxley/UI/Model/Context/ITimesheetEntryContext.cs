using System;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface ITimesheetEntryContext : IUIContext, IUIContainerProcessContext
    {
        /// <summary>The last save changed hours of a day a recorded pay of the employee already covers.</summary>
        bool IsPaidToEmployee { get; }

        /// <summary>The last save changed hours a pay run has already paid.</summary>
        bool IsHoursPaid { get; }

        ITimesheetEntryContainer GetContainerObject();

        ITimesheetEntryContainer GetTimesheetContainer(int employeeId, DateTime startDate, DateTime endDate);
    }
}
