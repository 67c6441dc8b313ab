/*
 * Exposes a comment entity's description for editing. Setting it writes through to the entity and
 * raises a change notification.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.SalesAndPurchases
{
    public class UIComment : UIEntity<IComment>
    {
        public UIComment()
        {
        }

        public UIComment(IComment comment) : base(comment)
        {
        }

        public string Description
        {
            get { return BusinessObject.Description; }
            set
            {
                BusinessObject.Description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
    }
}
