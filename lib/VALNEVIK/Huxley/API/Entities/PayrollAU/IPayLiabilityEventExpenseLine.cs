namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A line paying employer expenses.</summary>
    public interface IPayLiabilityEventExpenseLine : IPayLiabilityEventLineBase
    {
    }
}
