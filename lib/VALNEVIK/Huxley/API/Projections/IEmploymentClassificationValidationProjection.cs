namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>What a pay is checked against of an employment classification.</summary>
    public interface IEmploymentClassificationValidationProjection
    {
        int Id { get; set; }
    }
}
