/*
 * Personal contact card facade that adds nothing to the card but its typing as IPersonal.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>A personal contact card.</summary>
    public class UIPersonal : UICard, IUIEntity<IPersonal>
    {
        public UIPersonal()
        {
        }

        public UIPersonal(IPersonal personal) : base(personal)
        {
        }

        IPersonal IUIObject<IPersonal>.BusinessObject => (IPersonal)BusinessObject;

        /// <summary>
        /// Forwards to the card-typed injection.
        /// </summary>
        void IUIObject<IPersonal>.InjectBusinessObject(IPersonal businessObject)
        {
            InjectBusinessObject(businessObject);
        }
    }
}
