using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>Stores recurring templates of one kind and makes new, unsaved transactions from them.</summary>
    public abstract class EventTemplateService<TTemplate, TRecord, TEvent> : StoreService<TTemplate, TRecord>
        where TTemplate : class, IBusinessObject
        where TRecord : EventTemplate, TTemplate, new()
        where TEvent : class, IBusinessObject
    {
        protected EventTemplateService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>An unsaved copy of the template, for another recurring transaction.</summary>
        public TTemplate GetNewItem(TTemplate template)
        {
            var copy = Database.Copy((TRecord)template);
            copy.Id = 0;
            return copy;
        }

        /// <summary>A template keeping a copy of the transaction.</summary>
        public TTemplate CreateTemplateFromEvent(TEvent businessEvent)
        {
            return new TRecord { Event = Database.Copy(businessEvent) };
        }

        /// <summary>Puts a copy of the transaction in the template, replacing what it kept.</summary>
        public void CopyEventToTemplate(TEvent businessEvent, TTemplate template)
        {
            ((TRecord)template).Event = Database.Copy(businessEvent);
        }

        /// <summary>A copy of the template's transaction with no id, so saving it records a new one.</summary>
        public TEvent CreateEventFromTemplate(TTemplate template)
        {
            var created = Database.Copy(((TRecord)template).Event) as TEvent;
            if (created != null)
            {
                created.Id = 0;
            }
            return created;
        }
    }
}
