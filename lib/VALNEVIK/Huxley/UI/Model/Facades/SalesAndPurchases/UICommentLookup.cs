/*
 * Shows a comment's description as a read-only lookup value.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UICommentLookup : UIObject<ICommentLookup>
    {
        public UICommentLookup()
        {
        }

        public UICommentLookup(ICommentLookup lookup) : base(lookup)
        {
        }

        public string Description => BusinessObject.Description;
    }
}
