using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Identifiers
{
    public class UITag : UIEntity<ITag>
    {
        public UITag()
        {
        }

        public UITag(ITag businessObject) : base(businessObject)
        {
        }
    }
}
