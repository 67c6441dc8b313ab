/*
 * Shows a comment's id and description as read-only values for summary lists.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UICommentSummary : UIObject<ICommentSummary>
    {
        public UICommentSummary()
        {
        }

        public UICommentSummary(ICommentSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;
        public string Description => BusinessObject.Description;
    }
}
