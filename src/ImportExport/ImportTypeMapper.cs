using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;
using VALNEVIK.Huxley.API.Services.ImportExport;

namespace VALNEVIK.Huxley.UI.Controllers.ImportExport
{
    /// <summary>
    /// Provides operations to define specific mappings between the different entity import types.  These two support different models
    /// of import types.
    /// </summary>
    /// <remarks>
    /// The behaviours of both import sets are very similar, however the generic model differentiates by only actual object names:
    /// Customers
    /// Ledger Accounts
    /// Items
    ///
    /// The Integration Service defines these types by entity types & assists in defining the heirarchy to users:
    /// Allocations
    ///     Spend Money Cheques
    /// Contacts
    ///     Customers
    ///     Supplier
    ///     Employees
    /// Inventory
    ///     Ledger Accounts   
    /// 
    /// This class attempts to provide a unified set of import types.
    /// </remarks>
    public class ImportTypeMapper
    {
        /// <summary>
        /// Maps the UI import types to an import service type.
        /// </summary>
        /// <remarks>
        /// This is a temporary function provided while only a few types are supported: this function is likely to be implemented using 
        /// a look up table in the future.
        /// </remarks>
        /// <param name="importType">Type of import.</param>
        /// <param name="subType">Type of import.</param>
        /// <returns>The <see cref="ImportType"/> used by the file import services.</returns>
        public ImportType MapImportType(ImportExportTypes importType, ImportExportSubTypes subType)
        {
            // Currently only supporting bank transactions.
            return ImportType.BankingTransfers;
        }
    }
}
