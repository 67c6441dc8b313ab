namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A tax line of standard pay.</summary>
    public interface IEmployeePayrollDetailsTaxLine : IEmployeePayrollDetailsLineBase
    {
        int TaxPayrollCategoryId { get; set; }
    }
}
