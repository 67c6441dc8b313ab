namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The text in one of a card's custom fields (index 0 to 2).</summary>
    public interface ICardCustomFieldValue : ICustomFieldValue
    {
    }
}
