using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.EventTemplates
{
    /// <summary>The recurring templates of one kind of transaction, made from a transaction of that kind.</summary>
    public interface IEventTemplateService<TTemplate, TEvent> : IBusinessObjectService<TTemplate> where TTemplate : class
    {
        TTemplate CreateTemplateFromEvent(TEvent businessEvent);
        TTemplate GetNewItem(TTemplate template);
    }
}
