namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A named yes/no setting kept for one user; null while unanswered.</summary>
    public interface IUserPropertyBool : IUserProperty
    {
        bool? Value { get; set; }
    }
}
