/*
 * Adds Id and IsNew to a UI model over a stored business object. A missing business object is
 * treated as id 0 and new.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Base
{
    /// <summary>The UI model over a stored record.</summary>
    public class UIEntity<T> : UIObject<T>, IUIEntity<T> where T : class, IBusinessObject
    {
        public UIEntity()
        {
        }

        public UIEntity(T businessObject) : base(businessObject)
        {
        }

        public int Id => BusinessObject?.Id ?? 0;

        public bool IsNew => BusinessObject?.IsNew ?? true;
    }
}
