/*
 * Holds an STP readiness problem about one payroll category, with values fixed by the constructor.
 * Id identifies the category, and the group type and category name arrive as plain strings and are
 * passed through unchanged.
 */
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.ProcessPayroll.ARLive
{
    public class UIStpPayrollCategoryReadinessSummary : IUIStpReadinessSummary
    {
        public UIStpPayrollCategoryReadinessSummary(int id, string description, string error, string kind, string payrollCategoryGroupType, string categoryName)
        {
            Id = id;
            Description = description;
            Error = error;
            Kind = kind;
            PayrollCategoryGroupType = payrollCategoryGroupType;
            CategoryName = categoryName;
        }

        public int Id { get; }
        public string Description { get; }
        public string Error { get; }
        public string Kind { get; }
        public string PayrollCategoryGroupType { get; }
        public string CategoryName { get; }
    }
}
