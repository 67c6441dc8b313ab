/*
 * Carries a superannuation category with three lists of employee ids: selected, to add and to
 * remove. All of them start null, so they must be assigned before use.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public class SuperannuationPayrollCategoryContainer : ISuperannuationPayrollCategoryContainer
    {
        public ISuperannuationPayrollCategory SuperannuationPayrollCategory { get; set; }
        public List<int> SelectedLinkedEmployees { get; set; }
        public List<int> AddLinkedEmployees { get; set; }
        public List<int> RemoveLinkedEmployees { get; set; }
    }
}
