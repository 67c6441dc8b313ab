/*
 * Credit terms facade typed as ITerm, so a sale can hold its terms and still use the snapshot and
 * date logic of the credit terms it extends.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>A card's credit terms, as a sale takes them.</summary>
    public class UITerm : UICreditTerms, IUIObject<ITerm>
    {
        public UITerm()
        {
        }

        public UITerm(ITerm term) : base(term)
        {
        }

        public ITerm Term => (ITerm)BusinessObject;

        ITerm IUIObject<ITerm>.BusinessObject => Term;

        void IUIObject<ITerm>.InjectBusinessObject(ITerm term)
        {
            InjectBusinessObject(term);
        }
    }
}
