using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.BusinessLayer.Payroll;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The tax tables loaded into the company file; each change counts up its ChangeCtr.</summary>
    public class TaxTableService : StoreService<ITaxTable, TaxTable>, IIntTaxTableService
    {
        public TaxTableService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>The tables that have brackets to work tax from, by description.</summary>
        public List<ITaxTable> GetAllFilteredAndRemappedTaxTables()
        {
            return GetAllItems().Where(t => t.Lines != null && t.Lines.Count > 0).OrderBy(t => t.Description).ToList();
        }

        public ITaxTable GetTaxTableByDescription(string description)
        {
            return Database.Copy(Records.FirstOrDefault(t => string.Equals(t.Description, description, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>The revision of the loaded tax tables; none when asked only while tables are loaded and there are none.</summary>
        public DateTime? GetTaxTableRevisionDate(bool onlyWhenTablesLoaded)
        {
            return onlyWhenTablesLoaded && Records.Count == 0 ? null : Database.Single<TaxTableData>().RevisionDate;
        }

        /// <summary>Takes away the flood levy scales, which tax tables after 2011 no longer have.</summary>
        public void RemoveFloodLevyTaxScales()
        {
            foreach (var table in Records.Where(t => t.Description != null && t.Description.IndexOf("Flood Levy", StringComparison.OrdinalIgnoreCase) >= 0).ToList())
            {
                Records.Remove(table);
            }
            Database.Save();
        }

        /// <summary>Each scale of the file replaces the brackets of the tax table of its name, or is added as a new table.</summary>
        public void LoadTaxTableDocumentToTaxTables(TaxTableFile taxTableFile)
        {
            foreach (var scale in taxTableFile.Scales)
            {
                var table = Records.FirstOrDefault(t => string.Equals(t.Description, scale.Description, StringComparison.OrdinalIgnoreCase));
                if (table == null)
                {
                    table = new TaxTable { Id = Database.NextId<TaxTable>(), Description = scale.Description };
                    Records.Add(table);
                }
                table.Lines = scale.Lines.OrderBy(l => l.EarningsLessThan).ToList();
                table.ChangeCtr++;
            }
            Database.Save();
        }

        public void SaveTaxTableData(TaxTableFile taxTableFile)
        {
            Database.Single<TaxTableData>().RevisionDate = taxTableFile.Header.TaxTableVersion.RevisionDate;
            Database.Save();
        }

        /// <summary>
        /// Makes sure tax tables for the date are loaded: tables of a revision on or before the date
        /// are enough; otherwise they are downloaded and loaded when asked, and without asking any
        /// loaded tables are used. Fails when none can be had.
        /// </summary>
        public void LoadTaxTableDataForDate(DateTime date, bool retrieveTaxTableDataIfUnavailable)
        {
            var revision = GetTaxTableRevisionDate(true);
            if (revision.HasValue && (revision.Value <= date || !retrieveTaxTableDataIfUnavailable))
            {
                return;
            }
            if (!retrieveTaxTableDataIfUnavailable)
            {
                throw new HuxleyServiceException(ExceptionCodes.RecordNotFound, "No tax tables are loaded.");
            }
            var file = TaxTableDownloadServer.Download(date);
            LoadTaxTableDocumentToTaxTables(file);
            SaveTaxTableData(file);
        }

        protected override void OnSaving(TaxTable record)
        {
            record.ChangeCtr++;
        }
    }
}
