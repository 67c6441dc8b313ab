namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A personal contact card.</summary>
    public interface IPersonal : ICard
    {
    }
}
