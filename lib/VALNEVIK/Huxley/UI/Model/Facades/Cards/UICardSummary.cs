using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UICardSummary : UIObject<ICardSummary>
    {
        public UICardSummary()
        {
        }

        public UICardSummary(ICardSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;
    }
}
