namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A line paying deductions.</summary>
    public interface IPayLiabilityEventDeductionLine : IPayLiabilityEventLineBase
    {
    }
}
