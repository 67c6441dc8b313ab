/*
 * Declares the progress callback for the import from Retail Manager, which receives its own event
 * args type.
 */
namespace VALNEVIK.Huxley.API.Services.CompanyFile.ImportExport
{
    public delegate void ImportRetailManagerProgress(object sender, ImportRetailManagerProgressEventArgs args);
}
