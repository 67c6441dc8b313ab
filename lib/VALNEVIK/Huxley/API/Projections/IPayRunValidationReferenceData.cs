namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>What the pay run checks read besides the object checked.</summary>
    public interface IPayRunValidationReferenceData
    {
    }
}
