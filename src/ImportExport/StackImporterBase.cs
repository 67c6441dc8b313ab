using System;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
    /// <summary>
    /// Provides common functionality for an entity importer.
    /// </summary>
    public abstract class StackImporterBase : IEntityImporter
    {
        /// <summary>
        /// Importers are single-use: the tracker is set once and never cleared.
        /// </summary>
        private readonly ICompanyFile _companyFile;

        protected ICompanyFile CompanyFile
        {
            get { return _companyFile; }
        }

        protected IImportTracker Tracker { get; set; }

        protected StackImporterBase(ICompanyFile companyFile)
        {
            if (companyFile == null)
            {
                throw new ArgumentNullException("companyFile");
            }

            _companyFile = companyFile;
        }

        /// <summary>
        /// Imports entities into a Company.
        /// </summary>
        /// <param name="settings">User specified import settings.</param>
        /// <param name="tracker">Tracker object used to update the calling process about the import process.</param>
        public void ImportEntities(IImportExportSettings settings, IImportTracker tracker)
        {
            // A second call on the same instance throws, even after the first import finished.
            if (Tracker != null)
            {
                throw new InvalidOperationException("Importer instance is already tracking one import.  Create a new instance.");
            }

            Tracker = tracker;

            // Now perform the import.
            PerformImport(settings);
        }

        /// <summary>
        /// Initiates & waits for an import.
        /// </summary>
        /// <param name="settings">User specified import settings.</param>
        protected abstract void PerformImport(IImportExportSettings settings);
    }
}
