/*
 * Binds a product level choice to a ChangeProductLevel object: SelectedProductLevel reads and
 * writes the wrapped object and raises a change on every write, even when the value is unchanged.
 * Without an argument a fresh ChangeProductLevel is wrapped.
 */
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.ActivationAndConfirmation
{
    public class UIChangeProductLevel : UIObject<ChangeProductLevel>
    {
        public UIChangeProductLevel() : base(new ChangeProductLevel())
        {
        }

        public UIChangeProductLevel(ChangeProductLevel changeProductLevel) : base(changeProductLevel)
        {
        }

        public ProductCode SelectedProductLevel
        {
            get { return BusinessObject.SelectedProductLevel; }
            set
            {
                BusinessObject.SelectedProductLevel = value;
                OnPropertyChanged(nameof(SelectedProductLevel));
            }
        }
    }
}
