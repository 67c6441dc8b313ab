namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>What a pay is checked against of an account.</summary>
    public interface IAccountValidationProjection
    {
        int Id { get; set; }
    }
}
