/*
 * Facade for copying a recurring transaction that acts as its own business object. The schedule,
 * action and template are injected separately, and saving is possible only once all three are set.
 * Name edits the schedule's name, and Card stamps the chosen card's id onto the template.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions
{
    /// <summary>A copy of a recurring transaction being made, named as its schedule is.</summary>
    public class UICreateCopyBase : UIObject<IUICreateCopyBase>, IUICreateCopyBase
    {
        private IPeriodicSchedule _schedule;
        private ICreateFromTemplateAction _action;
        private object _template;
        private UICardLookup _card;

        public UICreateCopyBase()
        {
            // The facade serves as its own business object because its state sits in the injected
            // fields.
            BusinessObject = this;
        }

        public override bool CanPerformSave => _schedule != null && _action != null && _template != null;

        public string Name
        {
            get { return _schedule?.Name; }
            // The setter needs a schedule injected first; until then the getter gives null.
            set { _schedule.Name = value; OnPropertyChanged(nameof(Name)); }
        }

        /// <summary>The card the copy is made out to: the template's card (or its transaction's) is set to it.</summary>
        public UICardLookup Card
        {
            get { return _card; }
            set
            {
                _card = value;
                // For an EventTemplate the card goes on its Event; any other template object is
                // itself the target.
                var target = (_template as EventTemplate)?.Event ?? _template;
                var cardId = target?.GetType().GetProperty("CardId");
                // If the target has no public CardId property, or the card is null, the template
                // is left untouched. The facade still stores and reports the new card.
                if (cardId != null && value != null)
                {
                    cardId.SetValue(target, value.BusinessObject.Id);
                }
                OnPropertyChanged(nameof(Card));
            }
        }

        /// <summary>
        /// The inject methods raise no notifications and may be called in any order.
        /// </summary>
        public void InjectScheduleBusinessObject(IPeriodicSchedule schedule)
        {
            _schedule = schedule;
        }

        public void InjectActionBusinessObject(ICreateFromTemplateAction action)
        {
            _action = action;
        }

        public void InjectTemplateBusinessObject(object template)
        {
            _template = template;
        }

        public IPeriodicSchedule GetScheduleBusinessObject() => _schedule;

        public ICreateFromTemplateAction GetActionBusinessObject() => _action;

        public object GetTemplateBusinessObject() => _template;
    }
}
