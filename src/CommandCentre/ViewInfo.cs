/*
 * Carries a view type and an entity info as two settable properties.
 */
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.CommandCentre
{
    public class ViewInfo
    {
        public UIViewType ViewType { get; set; }

        public EntityInfo EntityInfo { get; set; }
    }
}
