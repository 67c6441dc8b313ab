namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>What a pay is checked against of a job.</summary>
    public interface IJobValidationProjection
    {
        int Id { get; set; }
    }
}
