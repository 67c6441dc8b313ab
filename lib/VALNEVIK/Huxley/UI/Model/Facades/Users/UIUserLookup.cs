/*
 * Read-only wrapper exposing only a user lookup's name for binding.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Users
{
    public class UIUserLookup : UIObject<IUserLookup>
    {
        public UIUserLookup()
        {
        }

        public UIUserLookup(IUserLookup lookup) : base(lookup)
        {
        }

        public string UserName => BusinessObject.UserName;
    }
}
