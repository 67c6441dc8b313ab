/*
 * Read-only facade over a card's job row. Every value passes straight through to the entity, and
 * no change notices are raised.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UICardJob : UIObject<ICardJob>
    {
        public UICardJob()
        {
        }

        public UICardJob(ICardJob job) : base(job)
        {
        }

        public int Id => BusinessObject.Id;

        public string Identifier => BusinessObject.Identifier;

        public string Name => BusinessObject.Name;

        public bool IsActive => BusinessObject.IsActive;

        public decimal PercentCompleted => BusinessObject.PercentCompleted;
    }
}
