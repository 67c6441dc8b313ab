/*
 * Entity list holding a UICard facade for each ICard. It is either empty or built from the given
 * cards by the base list.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UICardList : UIEntityList<UICard, ICard>
    {
        public UICardList()
        {
        }

        public UICardList(IEnumerable<ICard> cards) : base(cards)
        {
        }
    }
}
