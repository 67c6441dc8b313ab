/*
 * Holds a linked document, an array of linked documents, the last linked document and a flag that
 * records whether a link was made.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class ConveyLinkedDocumentsContainer : IConveyLinkedDocumentsContainer
    {
        public ILinkedDocument LinkedDocument { get; set; }
        public IDocument[] LinkedDocuments { get; set; }
        public ILinkedDocument LastLinkedDocument { get; set; }
        public bool DidLinkDocument { get; set; }
    }
}
