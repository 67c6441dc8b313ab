using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>The tax tables loaded into the company file; each change counts up its ChangeCtr.</summary>
    public class TaxTableService : StoreService<ITaxTable, TaxTable>, ITaxTableService
    {
        public TaxTableService(CompanyFileDatabase database) : base(database)
        {
        }

        /// <summary>The tables that have brackets to work tax from, by description.</summary>
        public List<ITaxTable> GetAllFilteredAndRemappedTaxTables()
        {
            return GetAllItems().Where(t => t.Lines != null && t.Lines.Count > 0).OrderBy(t => t.Description).ToList();
        }

        protected override void OnSaving(TaxTable record)
        {
            record.ChangeCtr++;
        }
    }
}
