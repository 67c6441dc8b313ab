/*
 * Turns UI import/export settings into an ImportFileRequest in a single call.
 */
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.API.Services.ImportExport;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
    public interface IImportRequestGenerator
    {
        ImportFileRequest CreateRequest(IImportExportSettings uiSettings);
    }
}
