using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.RecurringTransaction
{
    /// <summary>The actions of one kind of recurring transaction; a new one may start as a copy of another.</summary>
    public interface IActionServiceBase<T> : IBusinessObjectService<T> where T : class, ICreateFromTemplateAction
    {
        T GetNewItem(T template);
    }
}
