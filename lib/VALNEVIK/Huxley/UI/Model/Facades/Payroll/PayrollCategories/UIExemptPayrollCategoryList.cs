/*
 * Holds the exemption candidates as one object so a screen can work on a copy. Clone builds a new
 * list filled with each entry's own Clone, so the copy and the original never share the list
 * itself.
 */
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    /// <summary>The categories offered as exemptions, each marked selected or not.</summary>
    public class UIExemptPayrollCategoryList
    {
        public List<UIExemptPayrollCategory> ExemptList { get; set; } = new List<UIExemptPayrollCategory>();

        public UIExemptPayrollCategoryList Clone()
        {
            return new UIExemptPayrollCategoryList { ExemptList = ExemptList.Select(e => e.Clone()).ToList() };
        }
    }
}
