/*
 * Wraps an employment classification so its description can be edited. The setter writes the new
 * text onto the classification and raises a change notice so bound views update.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    public class UIEmploymentClassification : UIEntity<IEmploymentClassification>
    {
        public UIEmploymentClassification()
        {
        }

        public UIEmploymentClassification(IEmploymentClassification classification) : base(classification)
        {
        }

        public string Description
        {
            get { return BusinessObject.Description; }
            set
            {
                BusinessObject.Description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
    }
}
