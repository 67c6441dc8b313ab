/*
 * Names the list of wages category facades together with their business object type. It adds no
 * members of its own.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    public class UIHourlyWagesPayrollCategoryList : UIEntityList<UIHourlyWagesPayrollCategory, IWagesPayrollCategory>
    {
    }
}
