/*
 * Contract for importing entities with import/export settings, reporting through an import
 * tracker.
 */
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
    public interface IEntityImporter
    {
        void ImportEntities(IImportExportSettings settings, IImportTracker tracker);
    }
}
