/*
 * Settings bag that an import is driven by. Every property has a public setter and none is
 * initialised, so Mappings and the two nullable flags start null until assigned.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Helpers.ImportExportService;

namespace VALNEVIK.Huxley.API.Services.ImportExport
{
    /// <summary>What an import makes and from which columns.</summary>
    public class ImportSettings
    {
        public ImportType ImportType { get; set; }
        public ImportExportSubTypes SubType { get; set; }
        public API.Services.CompanyFile.ImportExport.DuplicateCheckMode DuplicateMode { get; set; }
        public IdentifyBy IdentifyBy { get; set; }
        public IList<ImportMapping> Mappings { get; set; }
        public bool? OnlineInvoicePayment { get; set; }
        public bool? ApplySurcharge { get; set; }
    }
}
