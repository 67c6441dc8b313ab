/*
 * Serves the card file list. GetContainerObject gives every stored card as summaries, each passed
 * through Database.Copy, and GetCount counts linked documents per card uid.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The session of the card file list: the stored cards, and the documents linked to them.</summary>
    public class CardListContext : UIContext, ICardListContext
    {
        public CardListContext(CompanyFileDatabase database, IUIViewPresenter presenter) : base(database, presenter)
        {
        }

        public CardListContext(IUIContext session) : base(session)
        {
        }

        public ICardListContainer GetContainerObject()
        {
            return new CardListContainer { Cards = Database.Table<Card>().Select(c => (ICardSummary)Database.Copy(c)).ToList() };
        }

        public Dictionary<string, int> GetCount(List<string> cardUids)
        {
            var links = Database.Table<LinkedDocument>();
            // Distinct keeps a repeated uid from making ToDictionary throw on a duplicate key. A
            // uid with no links maps to 0, and an empty list gives an empty dictionary.
            return cardUids.Distinct().ToDictionary(uid => uid, uid => links.Count(l => l.BusinessEventUid == uid));
        }
    }
}
