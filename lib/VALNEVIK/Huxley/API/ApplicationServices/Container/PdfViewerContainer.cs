/*
 * Holds the URL of the file the PDF viewer shows.
 */
namespace VALNEVIK.Huxley.API.ApplicationServices.Container
{
    public class PdfViewerContainer : IPdfViewerContainer
    {
        public string FileUrl { get; set; }
    }
}
