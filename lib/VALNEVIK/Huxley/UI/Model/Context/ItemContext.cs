using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The context of an inventory item screen.</summary>
    public class ItemContext : UIChildContext
    {
        public ItemContext(IUIContext context) : base(context)
        {
        }
    }
}
