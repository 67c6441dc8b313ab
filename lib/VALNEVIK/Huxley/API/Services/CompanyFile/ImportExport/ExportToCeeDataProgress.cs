/*
 * Declares the progress callback for the export to CeeData, which receives an
 * ImportProgressEventArgs carrying the running count.
 */
namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    public delegate void ExportToCeeDataProgress(object sender, ImportProgressEventArgs args);
}
