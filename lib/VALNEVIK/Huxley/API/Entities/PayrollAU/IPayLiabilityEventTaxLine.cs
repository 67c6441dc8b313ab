namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A line paying tax withheld.</summary>
    public interface IPayLiabilityEventTaxLine : IPayLiabilityEventLineBase
    {
    }
}
