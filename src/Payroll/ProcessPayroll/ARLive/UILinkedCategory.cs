/*
 * One selectable row in the linked-categories list. It carries the category's identity, type and
 * accounts, and Checked and ReadOnly tick state set from the existing selection. Type gives the
 * category type's payroll type name for display.
 */
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Extensions;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Decorators;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Controllers.Payroll.ProcessPayroll.ARLive
{
    public class UILinkedCategory : UIObject, IUICheckable
    {
        public int CategoryId { get; set; }
        public string Description { get; set; }
        public PayrollCategoryType CategoryType { get; set; }
        public int? AccountId { get; set; }
        public int? ExpenseAccountId { get; set; }
        public WagePayrollCategoryType? WageType { get; set; }
        public string Type { get { return CategoryType.GetPayrollTypeName(); } }
        public bool Checked { get; set; }
        public bool ReadOnly { get; set; }
    }
}
