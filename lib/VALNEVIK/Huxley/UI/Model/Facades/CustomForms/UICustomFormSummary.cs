/*
 * Read-only wrapper over a custom form summary. Id, name, description and form category are read
 * from the summary on each access, so the wrapper holds no state of its own and reports no
 * changes.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.CustomForms
{
    public class UICustomFormSummary : UIObject<ICustomFormSummary>
    {
        public UICustomFormSummary()
        {
        }

        public UICustomFormSummary(ICustomFormSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public string Name => BusinessObject.Name;

        public string Description => BusinessObject.Description;

        public FormCategories FormCategory => BusinessObject.FormCategory;
    }
}
