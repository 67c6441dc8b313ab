/*
 * A read-only row of the activity list that passes the id, identifier, name, rate and inactive
 * flag straight through from the wrapped summary.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.TimeBilling
{
    public class UIActivitySummary : UIObject<IActivitySummary>
    {
        public UIActivitySummary()
        {
        }

        public UIActivitySummary(IActivitySummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public string Identifier => BusinessObject.Identifier;

        public string Name => BusinessObject.Name;

        public decimal Rate => BusinessObject.Rate;

        /// <summary>
        /// True for an inactive activity, which is the opposite sense of UIActivityLookup.IsActive.
        /// </summary>
        public bool IsInactive => BusinessObject.IsInactive;
    }
}
