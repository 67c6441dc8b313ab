using System;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
    /// <summary>
    /// Provides decisioning for which import mechanism to use depending on the import requirements: existing sync based service or
    /// new SOA import.
    /// </summary>
    public class ImporterGateway : IEntityImporter
    {
        private readonly ICompanyFile _companyFile;
        private readonly IUIContext _context;

        /// <summary>
        /// Both dependencies are required because every importer created here needs them.
        /// </summary>
        public ImporterGateway(ICompanyFile companyFile, IUIContext context)
        {
            if (companyFile == null)
            {
                throw new ArgumentNullException("companyFile");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            _companyFile = companyFile;
            _context = context;
        }

        /// <summary>
        /// Imports entities into a Company.
        /// </summary>
        /// <param name="settings">User specified import settings.</param>
        /// <param name="tracker">Tracker object used to update the calling process about the import process.</param>
        public void ImportEntities(IImportExportSettings settings, IImportTracker tracker)
        {
            // The importer is chosen per call, so each import gets a fresh instance; base
            // importers refuse to track a second import.
            IEntityImporter importer = GetImporter(settings);

            importer.ImportEntities(settings, tracker);
        }

        /// <summary>
        /// Gets an importer to use & initiate the import.
        /// </summary>
        /// <remarks>
        /// 1.  Calls to <see cref="ImportEntities"/> are blocking.  Long import transactions should document that it could take some
        /// time for the method to return.
        /// </remarks>
        /// <param name="settings">User specified import settings.</param>
        /// <returns>An instance to use for the import.</returns>
        private IEntityImporter GetImporter(IImportExportSettings settings)
        {
            // Settings are currently ignored and the old stack is always chosen.
            return new OldStackImporter(_companyFile,_context);
        }
    }
}
