/*
 * Wraps a payroll category lookup entry read-only, giving its id and description as the entry
 * holds them, so a picker can show one and return the other.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll
{
    public class UIPayrollCategoriesLookup : UIObject<IPayrollCategoriesLookup>
    {
        public UIPayrollCategoriesLookup()
        {
        }

        public UIPayrollCategoriesLookup(IPayrollCategoriesLookup lookup) : base(lookup)
        {
        }

        public int Id => BusinessObject.Id;

        public string Description => BusinessObject.Description;
    }
}
