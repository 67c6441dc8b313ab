namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A tax withheld from pay by a tax table.</summary>
    public interface ITaxPayrollCategory : IPayrollCategory
    {
    }
}
