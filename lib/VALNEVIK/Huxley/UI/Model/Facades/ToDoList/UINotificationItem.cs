using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.ToDoList
{
    /// <summary>A transaction recorded from a recurring schedule, shown to the user.</summary>
    public class UINotificationItem : UIObject<IEventCreatedFromTemplate>
    {
        public UINotificationItem()
        {
        }

        public UINotificationItem(IEventCreatedFromTemplate createdEvent) : base(createdEvent)
        {
        }
    }
}
