using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions
{
    /// <summary>A copy of a recurring transaction being made: its name, and the template, action and schedule it copies.</summary>
    public interface IUICreateCopyBase : IUIObject
    {
        string Name { get; set; }
        void InjectScheduleBusinessObject(IPeriodicSchedule schedule);
        void InjectActionBusinessObject(ICreateFromTemplateAction action);
        void InjectTemplateBusinessObject(object template);
        IPeriodicSchedule GetScheduleBusinessObject();
        ICreateFromTemplateAction GetActionBusinessObject();
        object GetTemplateBusinessObject();
        void ResetIsDirty();
    }
}
