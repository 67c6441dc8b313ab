namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The tax tables loaded into the company file.</summary>
    public interface ITaxTableService : IIntTaxTableService
    {
    }
}
