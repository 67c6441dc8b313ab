/*
 * Contract for building the PDF viewer's container from a document id, with one method for each
 * source the document is fetched through.
 */
using VALNEVIK.Huxley.API.ApplicationServices.Container;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IPdfViewerContext
    {
        IPdfViewerContainer GetCompositeObjectByDocumentIdViaBillFlow(string documentId);
        IPdfViewerContainer GetCompositeObjectByDocumentIdViaAlexandria(string documentId);
        IPdfViewerContainer GetCompositeObjectByDocumentIdViaAlexandriaOriginal(string documentId);
    }
}
