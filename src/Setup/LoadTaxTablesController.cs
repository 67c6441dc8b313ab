/*
 * Loads a payroll tax table file into the tax table service. It reads the file, rejects it when
 * its minimum product version is above Context.Version, and asks the view to confirm before
 * overwriting an already loaded table. When the load moves from a 2011-or-earlier table to a later
 * one, it removes the flood levy scales first. It then loads and saves the table and reports the
 * newly stored revision date. The service is set by the initialization hooks or by the internal
 * constructor, and other helpers look up and delete the active pay run and choose a directory to
 * browse for files.
 */
using System;
using System.IO;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.BusinessLayer.Payroll;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities.FileSystem;

namespace VALNEVIK.Huxley.UI.Controllers.Setup
{
    public class LoadTaxTablesController : BaseController
    {
        /// <summary>
        /// Not readonly because the reinitialize and initialize hooks replace it. The public
        /// constructor leaves it null until one of them runs.
        /// </summary>
        private ITaxTableService _taxTableService;
        private readonly TaxTableFileReader _taxTableFileReader;
        private readonly IFileSystem _fileSystem;

        public LoadTaxTablesController()
        {
            // Uses the shared reader instance from TaxTableFileReader.Get() and a real FileSystem.
            _taxTableFileReader = TaxTableFileReader.Get();
            _fileSystem = new FileSystem();
        }

        //We need this constructor so the controller can be more testable due to 
        //the dependencies
        internal LoadTaxTablesController(ITaxTableService taxTableService, TaxTableFileReader taxTableFileReader,
            IFileSystem fileSystem)
        {
            _taxTableFileReader = taxTableFileReader;
            _fileSystem = fileSystem;
            InitializeServices(taxTableService);
        }

        protected override void OnAfterControllerReinitialized()
        {
            InitializeServices(Context.CreateService<ITaxTableService>(useCache: false));
        }

        protected override void OnAfterInitializedController()
        {
            InitializeServices(Context.CreateService<ITaxTableService>(useCache: false));
        }

        private void InitializeServices(ITaxTableService taxTableService)
        {
            _taxTableService = taxTableService;
        }

        public void LoadTaxTables(ILoadTaxTablesView view, Func<string> getTaxTableFilePath)
        {
            // The path callback is invoked only here, once per load.
            var taxTableFile = _taxTableFileReader.Read(getTaxTableFilePath.Invoke());
            
            // Check that the file version is the right version to work with
            if (taxTableFile.Header.MinProductVersion > Context.Version)
            {
                view.DisplayVersionRequirementNotMetMessage();
                return;
            }

            // Revision date from the incoming file. The stored date is read before anything is
            // loaded so the two can be compared.
            var loadRevisionDate = taxTableFile.Header.TaxTableVersion.RevisionDate;
            var loadedTaxTableRevisionDate = GetLoadedTaxTableRevisionDate();

            if (ShouldLoadTaxTableDocumentToTaxTables(view, loadedTaxTableRevisionDate, loadRevisionDate))
            {
                //If we are changing from pre-2012 to post-2012, remove the flood levy
                if (loadedTaxTableRevisionDate.HasValue && loadedTaxTableRevisionDate.Value.Year <= 2011 &&
                    loadRevisionDate.Year > 2011)
                {
                    // For example, a loaded table from 2011-06-01 and a new one from 2012-07-01
                    // trigger the removal. With nothing loaded yet, the stored date is null and no
                    // removal happens.
                    _taxTableService.RemoveFloodLevyTaxScales();
                }

                _taxTableService.LoadTaxTableDocumentToTaxTables(taxTableFile);
                _taxTableService.SaveTaxTableData(taxTableFile);
                // The date shown is re-read from the service after the save, not taken from the
                // file header.
                view.DisplayTaxTableFileLoadedSuccessfullyMessage(GetLoadedTaxTableRevisionDate());
            }
        }

        public DateTime? GetLoadedTaxTableRevisionDate()
        {
            return _taxTableService.GetTaxTableRevisionDate(true);
        }

        public int? GetActivePayRunId()
        {
            var settings = Context.CreateService<IPayrollSettingsService>(false).GetPayrollSettings();
            // Null when there are no payroll settings or no active pay run.
            return settings?.ActivePayRunId;
        }

        public string GetActivePayRunWarningMessage(int activePayRunId)
        {
            var payRun = Context.CreateService<Services.PayrollAU.IPayRunService>(false).GetItemById(activePayRunId);
            // A missing pay run is an error rather than an empty message.
            if (payRun == null)
                throw new InvalidDataException("Pay Run does not exist");

            var paymentDate = payRun.PaymentDate;
            var payPeriodStart = payRun.PayPeriodStart;
            var payPeriodEnd = payRun.PayPeriodEnd;
            // The format arguments are passed in the order payment date, period start, period end.
            return string.Format(Languages.LoadTaxTables_PayRunActiveMsg,
                paymentDate, payPeriodStart, payPeriodEnd);
        }

        public void DeleteActivePayRun(int activePayRunId)
        {
            Context.CreateService<Services.PayrollAU.IPayRunService>(false).DeleteItem(activePayRunId);
        }

        private static bool ShouldLoadTaxTableDocumentToTaxTables(ILoadTaxTablesView view,
            DateTime? existingRevisionDate, DateTime newRevisionDate)
        {
            // Loading proceeds without asking when no table is loaded yet. Otherwise the view's
            // answer decides.
            var shouldLoadTaxTableDocument = true;
            if (existingRevisionDate.HasValue)
            {
                shouldLoadTaxTableDocument = view.ShouldOverWriteExistingTaxTable(existingRevisionDate.Value,
                    newRevisionDate);
            }
            return shouldLoadTaxTableDocument;
        }

        /// <summary>
        /// Returns the first folder that exists, in this order: the current user's AU\Payroll, all
        /// users' AU\Payroll, the all-users data path, then the current user's data path. It
        /// returns an empty string when none of them exist.
        /// </summary>
        public string GetTaxTableFileDirectory()
        {
            var currentUserDataPath = Context.GetCurrentUserApplicationDataPath(false);
            var allUsersDataPath = Context.GetAllUsersApplicationDataPath(false);
            
            var auDir = Path.Combine(currentUserDataPath, "AU\\Payroll");
            if(_fileSystem.DirectoryExists(auDir))
                return auDir;

            auDir = Path.Combine(allUsersDataPath, "AU\\Payroll");
            if (_fileSystem.DirectoryExists(auDir))
                return auDir;

            if (_fileSystem.DirectoryExists(allUsersDataPath))
                return allUsersDataPath;

            if (_fileSystem.DirectoryExists(currentUserDataPath))
                return currentUserDataPath;

            return String.Empty;
        }
    }
}
