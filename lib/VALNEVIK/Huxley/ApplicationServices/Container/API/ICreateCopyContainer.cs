using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The copies of a recurring transaction to save: each its template, action and schedule.</summary>
    public interface ICreateCopyContainer : IObjectContainer
    {
        void Add(object template, ICreateFromTemplateAction action, IPeriodicSchedule schedule);
    }
}
