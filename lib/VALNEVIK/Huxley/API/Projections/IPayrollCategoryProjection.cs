using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>A payroll category as a pay run reads it.</summary>
    public interface IPayrollCategoryProjection
    {
        int Id { get; set; }
        string Name { get; set; }
        PayrollCategoryType Type { get; set; }
    }
}
