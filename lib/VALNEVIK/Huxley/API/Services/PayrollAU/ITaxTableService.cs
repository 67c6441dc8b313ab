/*
 * Reads loaded tax tables filtered and remapped, by description, or as a revision date that can be
 * limited to when tables are loaded. It loads or saves a TaxTableFile, loads data for a date and
 * may fetch it when unavailable, and removes the flood levy scales.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.BusinessLayer.Payroll;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The tax tables loaded into the company file, loaded from a tax table file.</summary>
    public interface ITaxTableService : IServiceBase
    {
        List<ITaxTable> GetAllFilteredAndRemappedTaxTables();
        ITaxTable GetTaxTableByDescription(string description);
        DateTime? GetTaxTableRevisionDate(bool onlyWhenTablesLoaded);
        void RemoveFloodLevyTaxScales();
        void LoadTaxTableDocumentToTaxTables(TaxTableFile taxTableFile);
        void SaveTaxTableData(TaxTableFile taxTableFile);
        void LoadTaxTableDataForDate(DateTime date, bool retrieveTaxTableDataIfUnavailable);
    }
}
