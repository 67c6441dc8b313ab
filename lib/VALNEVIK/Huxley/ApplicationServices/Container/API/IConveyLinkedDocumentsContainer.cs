using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>The documents linked to one transaction: the one shown first, all of them, and the one linked last.</summary>
    public interface IConveyLinkedDocumentsContainer
    {
        ILinkedDocument LinkedDocument { get; set; }
        IDocument[] LinkedDocuments { get; set; }
        ILinkedDocument LastLinkedDocument { get; set; }
        bool DidLinkDocument { get; set; }
    }
}
