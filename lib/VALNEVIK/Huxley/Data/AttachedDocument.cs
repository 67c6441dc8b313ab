namespace VALNEVIK.Huxley.Data
{
    /// <summary>A document attached to a record; kept apart from the in tray's documents.</summary>
    public class AttachedDocument : Document
    {
    }
}
