namespace VALNEVIK.Huxley.UI.Model.Facades.Payroll.PayrollCategories
{
    /// <summary>A payroll category a deduction or expense may be exempt from, and whether it is.</summary>
    public class UIExemptPayrollCategory
    {
        public int PayrollCategoryId { get; set; }
        public int PayrollCategoryType { get; set; }
        public string Description { get; set; }
        public string TypeDescription { get; set; }
        public bool Selected { get; set; }

        public UIExemptPayrollCategory Clone()
        {
            return (UIExemptPayrollCategory)MemberwiseClone();
        }
    }
}
