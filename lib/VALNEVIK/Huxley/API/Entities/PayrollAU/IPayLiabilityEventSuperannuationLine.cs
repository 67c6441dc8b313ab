namespace VALNEVIK.Huxley.API.Entities.PayrollAU
{
    /// <summary>A line paying one employee's superannuation of a category.</summary>
    public interface IPayLiabilityEventSuperannuationLine : IPayLiabilityEventLineBase
    {
        int CardId { get; }
    }
}
