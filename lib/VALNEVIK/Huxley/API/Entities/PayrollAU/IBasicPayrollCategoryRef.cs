namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A payroll category named by its id and kind, as a line of an employee's payroll details.</summary>
    public interface IBasicPayrollCategoryRef
    {
        int PayrollCategoryId { get; }
        PayrollCategoryType PayrollCategoryType { get; }
        bool IsUserDefined { get; set; }
    }
}
