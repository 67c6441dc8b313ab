namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>What a pay is checked against of a category.</summary>
    public interface ICategoryValidationProjection
    {
        int Id { get; set; }
    }
}
