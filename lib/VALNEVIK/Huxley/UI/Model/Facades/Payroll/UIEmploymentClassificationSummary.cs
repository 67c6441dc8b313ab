/*
 * Wraps a classification summary read-only, giving its id and description straight from the
 * summary, so a list can show the description and pass on the id.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    public class UIEmploymentClassificationSummary : UIObject<IEmploymentClassificationSummary>
    {
        public UIEmploymentClassificationSummary()
        {
        }

        public UIEmploymentClassificationSummary(IEmploymentClassificationSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public string Description => BusinessObject.Description;
    }
}
