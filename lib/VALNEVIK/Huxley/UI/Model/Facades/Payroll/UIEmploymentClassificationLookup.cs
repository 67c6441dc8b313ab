/*
 * Wraps a classification lookup entry and exposes only its description, read from the entry each
 * time; nothing here can change it.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    public class UIEmploymentClassificationLookup : UIObject<IEmploymentClassificationLookup>
    {
        public UIEmploymentClassificationLookup()
        {
        }

        public UIEmploymentClassificationLookup(IEmploymentClassificationLookup lookup) : base(lookup)
        {
        }

        public string Description => BusinessObject.Description;
    }
}
