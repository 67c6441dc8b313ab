using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Model.Facades.InTray
{
    /// <summary>What changed in the in tray: the document concerned, how many are linked, and to what.</summary>
    public class InTrayNotification
    {
        public int Count { get; set; }
        public AttachmentRelationship Relationship { get; set; }
        public IDocument Document { get; set; }
        public string DocumentUid { get; set; }
        public long? FileSize { get; set; }
        public string FileType { get; set; }
    }
}
