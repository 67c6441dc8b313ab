/*
 * Read-only row for category lists: id, number, name and active flag come from the summary on each
 * read, with no caching and no change notification.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Category
{
    public class UICategorySummary : UIObject<ICategorySummary>
    {
        public UICategorySummary()
        {
        }

        public UICategorySummary(ICategorySummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;
        public string CategoryNumber => BusinessObject.Identifier;
        public string Name => BusinessObject.Name;
        public bool IsActive => BusinessObject.IsActive;
    }
}
