using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UICard : UIEntity<ICard>
    {
        public UICard()
        {
        }

        public UICard(ICard businessObject) : base(businessObject)
        {
        }
    }
}
