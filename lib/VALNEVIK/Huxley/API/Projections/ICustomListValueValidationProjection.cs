namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>What a pay is checked against of a custom list value.</summary>
    public interface ICustomListValueValidationProjection
    {
        int Id { get; set; }
    }
}
