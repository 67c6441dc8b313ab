using System.Collections.Generic;
using VALNEVIK.Huxley.API.ApplicationServices.CustomEmailContent;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the to-do list, giving what is due.</summary>
    public interface IToDoListContext : IUIContext
    {
        IToDoListContainer GetContainerObject();
        ToDoContainerType ToDoContainerType { get; }
        IEnumerable<int> ProcessedRecurringTransScheduleIds { get; }
        /// <summary>The sales, orders and quotes recorded from recurring schedules by the last save.</summary>
        IEnumerable<IEventCreatedFromTemplate> CreatedEvents { get; }
        /// <summary>The e-mail text written for those recorded sales, by sale number.</summary>
        IDictionary<string, ICustomEmailContent> CustomEmailContents { get; }
    }
}
