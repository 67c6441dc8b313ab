/*
 * Exposes a tag business object to bound UI: its letter is read-only, and description edits write
 * through and notify listeners.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Identifiers
{
    /// <summary>A contact identifier: its letter, and the description the company gives it.</summary>
    public class UITag : UIEntity<ITag>
    {
        public UITag()
        {
        }

        public UITag(ITag businessObject) : base(businessObject)
        {
        }

        public string Name => BusinessObject.Name;

        public string Description
        {
            get { return BusinessObject.Description; }
            // Stores on the business object before notifying, so listeners read the new
            // description.
            set { BusinessObject.Description = value; OnPropertyChanged(nameof(Description)); }
        }
    }
}
