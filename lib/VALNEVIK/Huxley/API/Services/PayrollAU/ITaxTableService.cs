using System;
using VALNEVIK.Huxley.BusinessLayer.Payroll;

namespace VALNEVIK.Huxley.API.Services.PayrollAU
{
    /// <summary>The tax tables loaded into the company file, loaded from a tax table file.</summary>
    public interface ITaxTableService : IIntTaxTableService
    {
        DateTime? GetTaxTableRevisionDate(bool onlyWhenTablesLoaded);
        void RemoveFloodLevyTaxScales();
        void LoadTaxTableDocumentToTaxTables(TaxTableFile taxTableFile);
        void SaveTaxTableData(TaxTableFile taxTableFile);
        void LoadTaxTableDataForDate(DateTime date, bool retrieveTaxTableDataIfUnavailable);
    }
}
