namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A line text recognition read from an in-tray document.</summary>
    public interface IInTrayDocumentLineItem
    {
    }
}
