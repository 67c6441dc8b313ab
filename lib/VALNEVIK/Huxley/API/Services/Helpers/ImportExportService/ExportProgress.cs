/*
 * Delegate signature for export progress callbacks, taking sender and arguments.
 */
namespace VALNEVIK.Huxley.API.Services.Helpers.ImportExportService
{
    public delegate void ExportProgress(object sender, ExportProgressEventArgs args);
}
