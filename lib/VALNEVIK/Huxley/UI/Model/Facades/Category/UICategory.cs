/*
 * Edits a category entity. The entity's Identifier is shown as CategoryNumber, and IsActive is
 * shown inverted as IsInactive. Each setter writes straight through to the entity and then raises
 * OnPropertyChanged under the facade's own property name.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Category
{
    public class UICategory : UIEntity<ICategory>
    {
        public UICategory()
        {
        }

        public UICategory(ICategory category) : base(category)
        {
        }

        public string CategoryNumber
        {
            get { return BusinessObject.Identifier; }
            set { BusinessObject.Identifier = value; OnPropertyChanged(nameof(CategoryNumber)); }
        }

        public string Name
        {
            get { return BusinessObject.Name; }
            set { BusinessObject.Name = value; OnPropertyChanged(nameof(Name)); }
        }

        public bool IsInactive
        {
            get { return !BusinessObject.IsActive; }
            // Setting true stores IsActive false; the notification names IsInactive, never
            // IsActive.
            set { BusinessObject.IsActive = !value; OnPropertyChanged(nameof(IsInactive)); }
        }
    }
}
