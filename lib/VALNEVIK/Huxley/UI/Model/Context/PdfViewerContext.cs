using VALNEVIK.Huxley.API.ApplicationServices.Container;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>Finds where a document of the company file can be read from: in-tray documents and attachments alike are kept in the in-tray folder beside the file, in their own format.</summary>
    public class PdfViewerContext : IPdfViewerContext
    {
        private readonly IUICompanyFile _companyFile;

        public PdfViewerContext(IUICompanyFile companyFile)
        {
            _companyFile = companyFile;
        }

        public IPdfViewerContainer GetCompositeObjectByDocumentIdViaBillFlow(string documentId)
        {
            return new PdfViewerContainer { FileUrl = _companyFile.CreateService<IInTrayService>().GetFileUrl(documentId) };
        }

        public IPdfViewerContainer GetCompositeObjectByDocumentIdViaAlexandria(string documentId) => GetCompositeObjectByDocumentIdViaBillFlow(documentId);

        public IPdfViewerContainer GetCompositeObjectByDocumentIdViaAlexandriaOriginal(string documentId) => GetCompositeObjectByDocumentIdViaBillFlow(documentId);
    }
}
