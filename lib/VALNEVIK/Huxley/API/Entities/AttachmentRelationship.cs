namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A link from a document to something it belongs to, as a key and a value.</summary>
    public class AttachmentRelationship
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
