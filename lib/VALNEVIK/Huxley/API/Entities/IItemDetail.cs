namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>An item as the export writes it.</summary>
    public interface IItemDetail : IItem
    {
    }
}
